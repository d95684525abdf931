namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// The kind of a part of a report expression that the engine asks a table to translate into the
    /// table's own filter syntax. Constants carry their value in the first argument; operators carry the
    /// translated operands; a function carries its name in the name argument and its translated
    /// arguments; a field carries its name ("Table.Column") in the first argument.
    /// </summary>
    public enum LlExpressionPart
    {
        Unknown = 0,
        Boolean = 1,
        Text = 2,
        Number = 3,
        Date = 4,
        UnaryOperatorSign = 5,
        UnaryOperatorNegation = 6,
        BinaryOperatorAdd = 7,
        BinaryOperatorSubtract = 8,
        BinaryOperatorMultiply = 9,
        BinaryOperatorDivide = 10,
        BinaryOperatorModulo = 11,
        RelationXor = 12,
        RelationOr = 13,
        RelationAnd = 14,
        RelationEqual = 15,
        RelationNotEqual = 16,
        RelationGreaterThan = 17,
        RelationGreaterThanOrEqual = 18,
        RelationLessThan = 19,
        RelationLessThanOrEqual = 20,
        Function = 21,
        Field = 22
    }

    /// <summary>
    /// A table that filters with expressions translated from report expressions, so that the filter runs
    /// in the data source.
    /// </summary>
    public interface IAdvancedFiltering
    {
        /// <summary>
        /// Applies a filter made of parts returned by <see cref="TranslateFilterSyntax"/>; the values of its
        /// parameters are given in order. An empty filter removes the restriction.
        /// </summary>
        void ApplyAdvancedFilter(string filter, object[] parameters);

        /// <summary>
        /// Translates one part of an expression; null when the part cannot be translated. For constants
        /// <paramref name="name"/> comes in as the index of the value in the filter parameters and goes
        /// out as the name of the parameter that stands for it.
        /// </summary>
        object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments);
    }
}
