using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>The kind of value of a data source parameter.</summary>
    public enum DatasourceParameterType
    {
        Text,
        Number
    }

    /// <summary>
    /// A parameter declared in a data source definition with the {{Name=Default|Option=Value}} syntax; it
    /// becomes a report parameter whose value flows back into the data source.
    /// </summary>
    public class DatasourceParameter
    {
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public DatasourceParameterType Format { get; set; }
        public bool MultiSelect { get; set; }

        /// <summary>The values to choose from, or null.</summary>
        public List<string> Choices { get; set; }

        /// <summary>A field ("Table.Field") whose values are offered as choices, or null.</summary>
        public string ChoicesField { get; set; }
        public bool Hidden { get; set; }
    }

    /// <summary>A text with parameter placeholders that is filled with parameter values.</summary>
    public interface IStringTemplate
    {
        /// <summary>The text with each placeholder replaced by its value, or its default when no value is given.</summary>
        string Evaluate(IDictionary<string, object> paramValues);
    }

    /// <summary>The event data of a parameter update: the values passed to the binder.</summary>
    public class UpdateDatasourceParametersEvent : EventArgs
    {
        public UpdateDatasourceParametersEvent(Dictionary<string, object> parameterValues)
        {
            ParameterValues = parameterValues;
        }

        public Dictionary<string, object> ParameterValues { get; }
    }

    /// <summary>Holds the parameters of a data source and writes new values into the properties bound to them.</summary>
    public interface IParameterBinder
    {
        event EventHandler<UpdateDatasourceParametersEvent> BeforeUpdateParameterValues;
        event EventHandler<UpdateDatasourceParametersEvent> AfterUpdateParameterValues;

        void UpdateParameterValues(Dictionary<string, object> parameterContents);
        ReadOnlyCollection<DatasourceParameter> GetParameters();
        bool HasBindings { get; }
    }

    /// <summary>A data provider with data source parameters.</summary>
    public interface ISupportsParameters
    {
        IParameterBinder ParameterBinder { get; }

        /// <summary>Whether the provider has any parameter bound.</summary>
        bool IsParametrized { get; }
    }
}
