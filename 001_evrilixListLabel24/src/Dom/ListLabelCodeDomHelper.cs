using System;
using System.CodeDom;
using System.Collections;
using System.Reflection;
using evrilix.ListLabel24.Dom;

namespace evrilix.ListLabel24.ListLabelCodeDom
{
    /// <summary>
    /// Builds the CodeDom statements with which the objects of the project object model write
    /// code that reproduces them (GenerateCode).
    /// </summary>
    internal static class ListLabelCodeDomHelper
    {
        /// <summary>
        /// A variable name for the object, derived from its type name ("table", "table2", ...).
        /// <paramref name="objectNames"/> counts the names handed out so far; with
        /// <paramref name="unique"/> false the plain name is returned and not counted.
        /// </summary>
        public static string GetObjectName(DomItem item, ref Hashtable objectNames, bool unique)
        {
            string typeName = item.GetType().Name;
            string name = char.ToLowerInvariant(typeName[0]) + typeName.Substring(1);
            if (!unique)
                return name;

            if (objectNames == null)
                objectNames = new Hashtable();

            int count = objectNames.ContainsKey(name) ? (int)objectNames[name] + 1 : 1;
            objectNames[name] = count;
            return count == 1 ? name : name + count;
        }

        /// <summary>
        /// Declares <paramref name="variable"/> of the type and initialises it with a new object
        /// created from <paramref name="prefix"/> and the further constructor arguments; null when no
        /// variable name is given.
        /// </summary>
        public static CodeVariableDeclarationStatement DeclareVariables(string typeName, string variable, string prefix, CodeExpressionCollection valueList)
        {
            if (string.IsNullOrEmpty(variable))
                return null;

            var arguments = new CodeExpressionCollection();
            if (!string.IsNullOrEmpty(prefix))
                arguments.Add(new CodeSnippetExpression(prefix));
            if (valueList != null)
                arguments.AddRange(valueList);

            var parameters = new CodeExpression[arguments.Count];
            arguments.CopyTo(parameters, 0);
            return new CodeVariableDeclarationStatement(typeName, variable, new CodeObjectCreateExpression(typeName, parameters));
        }

        /// <summary>
        /// Emits "target = value;".
        /// </summary>
        public static void WriteValue(CodeMemberMethod method, CodeExpression target, CodeExpression value)
        {
            method.Statements.Add(new CodeAssignStatement(target, value));
        }

        /// <summary>
        /// Emits "name.Property = value;" for a string, number, bool or enum value.
        /// </summary>
        public static void WriteValue(CodeMemberMethod method, PropertyInfo pi, object value, string name)
        {
            CodeExpression valueExpression;
            if (value is Enum)
            {
                valueExpression = new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(value.GetType()), value.ToString());
            }
            else
            {
                valueExpression = new CodePrimitiveExpression(value);
            }

            WriteValue(method, new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(name), pi.Name), valueExpression);
        }
    }
}
