/*
 * Binds string properties of arbitrary objects, found by reflection, to datasource parameters
 * written inside their values, so one call updates them all. BindProperty parses the property's
 * current value, or a given initial value, with a lazily created ParameterParser. It writes the
 * template evaluated with default values back to the property and indexes the binding under each
 * parameter name it uses. UpdateParameterValues compares new parameter contents with those of the
 * previous call and re-evaluates each affected binding once, raising events before and after.
 * ResetToInitialValues writes the default-evaluated strings back, and ValuesHaveChanged reports
 * whether the last update changed anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;

namespace evrilix.ListLabel24.DataProviders
{
	/// <summary>
	/// Binds the datasource parametrizes of several objects together to updte them all with one call
	/// </summary>
	internal class DefaultParameterBinder : IParameterBinder
	{
		private ParameterParser parser;
		/// <summary>
		/// Parameter name to every binding whose template uses it; null until the first property
		/// with parameters is bound.
		/// </summary>
		Dictionary<string, List<ParameterBinding>> _parameterToDependentProperties;
		/// <summary>
		/// Distinct parameters in first-seen order; where a name recurs, the first definition, with
		/// its default, is kept.
		/// </summary>
		List<DatasourceParameter> _managedParameters;
		/// <summary>
		/// Contents passed to the last update, held by reference, so later changes the caller makes
		/// to that dictionary also change this baseline.
		/// </summary>
		Dictionary<string, object> _previousParameterContents;
		bool _valuesHaveChanged;

		public event EventHandler<UpdateDatasourceParametersEvent> BeforeUpdateParameterValues;
		public event EventHandler<UpdateDatasourceParametersEvent> AfterUpdateParameterValues;

		public DefaultParameterBinder()
		{
			ValuesHaveChanged = false;
		}

		public void BindProperty(object targetObject, string propertyName, string initialValue = null)
		{
			if (targetObject == null) { throw new ArgumentNullException("targetObject"); }
			if (propertyName == null) { throw new ArgumentNullException("propertyName"); }

			// Check the property existence and type
			PropertyInfo boundProperty = targetObject.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (boundProperty == null)
			{
				throw new ArgumentException("No property with the name '" + propertyName + "' was found on type '" + targetObject.GetType().Name + "'.");
			}

			Action<string> setter = newValue => boundProperty.GetSetMethod(true).Invoke(targetObject, new object[] { newValue });
			// The getter casts to string, so a property of another type throws
			// InvalidCastException, which the catch below turns into a silent no-op binding.
			StringGetter getter = () => (string)boundProperty.GetGetMethod(true).Invoke(targetObject, new object[0]);

			ParameterParserResult parseResult = null;
			string initialValueWithDefaultValues = null;
			try
			{
				// A supplied initialValue replaces the property's current value as the text to
				// parse.
				string originalPropertyValue = initialValue ?? getter();

				if (parser == null)
					parser = new ParameterParser();

				parseResult = parser.GetParametersAndBuildTemplate(originalPropertyValue);
				// Without parameters nothing is indexed; the property is only overwritten when an
				// explicit initialValue was given.
				if (parseResult.Parameters.Count == 0)
				{
					if (initialValue != null)
					{
						// if we have been given an initialValue, we want the datasource to get this override
						setter(initialValue);
					}

					// no parameters - no need to bind anything
					return;
				}

				// non-parametrized others will be initialized now with the default values of the parameters
				initialValueWithDefaultValues = parseResult.StringTemplate.Evaluate(null);
				setter(initialValueWithDefaultValues);
			}
			catch (InvalidCastException)
			{
				// ignore
				return;
			}

			// The caption "TypeName.PropertyName" only serves the debugger display of the binding.
			ParameterBoundProperty bindInfo = new ParameterBoundProperty(targetObject.GetType().Name + "." + boundProperty.Name, parseResult.StringTemplate, setter, getter, initialValueWithDefaultValues);

			// build indices for updating later on
			if (_parameterToDependentProperties == null)
				_parameterToDependentProperties = new Dictionary<string, List<ParameterBinding>>();
			foreach (var param in parseResult.Parameters)
			{
				if (_managedParameters == null)
					_managedParameters = new List<DatasourceParameter>();
				// A parameter used by two properties, or twice in one, is listed once.
				if (!_parameterToDependentProperties.ContainsKey(param.Name))
					_managedParameters.Add(param);

				List<ParameterBinding> boundPropertiesForParameter;
				if (!_parameterToDependentProperties.TryGetValue(param.Name, out boundPropertiesForParameter))
				{
					boundPropertiesForParameter = new List<ParameterBinding>(1);
					_parameterToDependentProperties.Add(param.Name, boundPropertiesForParameter);
				}
				// The same binding object goes under every parameter it uses, so one property can
				// appear in several lists.
				boundPropertiesForParameter.Add(bindInfo);
			}
		}

		public void ResetToInitialValues()
		{
			// Walks every indexed binding; a property listed under several parameters is written
			// once per list, each time with the same stored value.
			foreach (var paramName in _parameterToDependentProperties.Keys)
			{
				foreach (var paramBinding in _parameterToDependentProperties[paramName])
				{
					var boundProperty = paramBinding as ParameterBoundProperty;
					if (boundProperty != null)
					{
						if (boundProperty.InitialValue != null)
						{
							boundProperty.Setter(boundProperty.InitialValue);
						}
					}
				}
			}
		}

		public void UpdateParameterValues(Dictionary<string, object> parameterContents)
		{
			// Handlers see the new contents before any property has been changed.
			BeforeUpdateParameterValues?.Invoke(this, new UpdateDatasourceParametersEvent(parameterContents));

			ValuesHaveChanged = false;

			// find out which parameters have changed
			Dictionary<string, object> changedParameters;
			// On the first call every entry counts as changed.
			if (_previousParameterContents == null)
			{
				changedParameters = parameterContents;
				ValuesHaveChanged = true;
			}
			else
			{
				changedParameters = new Dictionary<string, object>();
				foreach (var kvp in parameterContents)
				{
					object previousValue;
					// Values are compared with object.Equals, so boxed numbers compare by value;
					// keys missing from the new contents are not treated as changes. Previous
					// {A=1,B=2} and new {A=1,B=3} mark only B.
					if (!_previousParameterContents.TryGetValue(kvp.Key, out previousValue) || !Equals(previousValue, kvp.Value))
					{
						ValuesHaveChanged = true;
						changedParameters.Add(kvp.Key, kvp.Value);
					}
				}
			}

			// map to properties to update
			var notifiedProperties = new List<ParameterBinding>(changedParameters.Count);
			foreach (var kvp in changedParameters)
			{
				List<ParameterBinding> boundProperties;
				// Nothing has been bound while the index dictionary is still null.
				if (_parameterToDependentProperties != null && _parameterToDependentProperties.TryGetValue(kvp.Key, out boundProperties))
				{
					foreach (var bp in boundProperties)
					{
						if (!notifiedProperties.Contains(bp))
						{
							string value = bp.ValueTemplate.Evaluate(parameterContents);
							bp.Setter(value);
							notifiedProperties.Add(bp);
						}
					}
				}
			}

			_previousParameterContents = parameterContents;

			AfterUpdateParameterValues?.Invoke(this, new UpdateDatasourceParametersEvent(parameterContents));
		}

		/// <summary>
		/// Returns true if the parameters have changed in the previous call of <see cref="UpdateParameterValues"/>. Resets to false after reading the property once.
		/// </summary>
		public bool ValuesHaveChanged
		{
			// Reading clears the flag, so only the first reader after an update sees true; a
			// debugger watch counts as a read.
			get
			{
				bool result = _valuesHaveChanged;
				_valuesHaveChanged = false;
				return result;
			}
			private set { _valuesHaveChanged = value; }
		}

		/// <summary>
		/// The list is created on the first binding that has parameters, and ReadOnlyCollection
		/// rejects null, so check HasBindings first.
		/// </summary>
		public ReadOnlyCollection<DatasourceParameter> GetParameters() => new ReadOnlyCollection<DatasourceParameter>(_managedParameters);

		public bool HasBindings => _managedParameters != null && _managedParameters.Count > 0;

		private delegate string StringGetter();

		[DebuggerDisplay("[{PropertyCaption}] <---- {ValueTemplate}")]
		private class ParameterBoundProperty : ParameterBinding
		{
			/// <summary>
			/// Everything except the initial value is required; initialValue is null only when no
			/// default-evaluated value exists.
			/// </summary>
			public ParameterBoundProperty(string propertyCaption, IStringTemplate valueTemplate, Action<string> setter, StringGetter getter, string initialValue)
			{
				PropertyCaption = propertyCaption ?? throw new ArgumentNullException("propertyCaption");
				ValueTemplate = valueTemplate ?? throw new ArgumentNullException("valueTemplate");
				Setter = setter ?? throw new ArgumentNullException("setter");
				Getter = getter ?? throw new ArgumentNullException("getter");

				InitialValue = initialValue;
			}

			public string InitialValue { get; protected set; }

			public string PropertyCaption { get; }
		}

		/// <summary>
		/// Shared shape of a binding: the template that rebuilds the value and the accessors that
		/// write and read the property.
		/// </summary>
		private abstract class ParameterBinding
		{
			public IStringTemplate ValueTemplate { get; protected set; }

			public Action<string> Setter { get; protected set; }

			public StringGetter Getter { get; protected set; }

			protected ParameterBinding()
			{
			}
		}
	}
}
