/*
 * Defines the component's exception types, all derived from ListLabelException, and a static
 * mapper that turns engine return codes into them. Callers pass an engine return value through
 * CheckReturn. Non-negative values and the two warning codes come back unchanged so the caller can
 * act on them; every other negative code throws. Nine codes have their own exception type, and the
 * rest fall back to the base type. The three types that take a table, member or relation name
 * build their message from it and are never raised by CheckReturn.
 */
using System;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Base class of all exceptions raised by the component.
	/// </summary>
	[Serializable]
	public class ListLabelException : Exception
	{
		/// <summary>
		/// Mirrors the Exception constructors, so that catching ListLabelException catches every
		/// exception type defined here.
		/// </summary>
		public ListLabelException() { }
		public ListLabelException(string message) : base(message) { }
		public ListLabelException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// SerializableAttribute is not inherited, which is why each subclass repeats it.
	/// </summary>
	[Serializable]
	public class LL_BadDatabaseStructure_Exception : ListLabelException
	{
		public LL_BadDatabaseStructure_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_CannotCreateTempFile_Exception : ListLabelException
	{
		public LL_CannotCreateTempFile_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_CfgNotFound_Exception : ListLabelException
	{
		public LL_CfgNotFound_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_Expression_Exception : ListLabelException
	{
		public LL_Expression_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_InvalidOperation_Exception : ListLabelException
	{
		public LL_InvalidOperation_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_NoData_Exception : ListLabelException
	{
		public LL_NoData_Exception(string message) : base(message) { }
		/// <summary>
		/// LL_NoData_Exception is the only subclass that can wrap an inner exception.
		/// </summary>
		public LL_NoData_Exception(string message, Exception innerException) : base(message, innerException) { }
	}

	[Serializable]
	public class LL_NoDestination_Exception : ListLabelException
	{
		public LL_NoDestination_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_NoWebDesigner_Exception : ListLabelException
	{
		public LL_NoWebDesigner_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_No_Project_Exception : ListLabelException
	{
		public LL_No_Project_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_Parameter_Exception : ListLabelException
	{
		public LL_Parameter_Exception(string message) : base(message) { }
	}

	[Serializable]
	public class LL_UnknownProperty_Exception : ListLabelException
	{
		public LL_UnknownProperty_Exception(string message) : base(message) { }
	}

	/// <summary>
	/// The DataMember names a table that the data source does not hold.
	/// </summary>
	[Serializable]
	public class LL_InvalidDataMemberException : ListLabelException
	{
		/// <summary>
		/// string.Format writes a null argument as an empty string, so a null dataMember gives
		/// empty quotes in the message.
		/// </summary>
		public LL_InvalidDataMemberException(string dataMember)
			: base(string.Format("The DataMember '{0}' does not name a table of the data source.", dataMember)) { }
	}

	/// <summary>
	/// Two tables of a data source would be passed under the same name.
	/// </summary>
	[Serializable]
	public class ListLabelIdenticalTableNamesException : ListLabelException
	{
		public ListLabelIdenticalTableNamesException(string tableName)
			: base(string.Format("The table name '{0}' is used more than once.", tableName)) { }
	}

	/// <summary>
	/// The engine refused a relation of the data source.
	/// </summary>
	[Serializable]
	public class ListLabelInvalidRelationException : ListLabelException
	{
		public ListLabelInvalidRelationException(string relationName)
			: base(string.Format("The relation '{0}' could not be passed; check that both tables and their key columns exist.", relationName)) { }
	}

	/// <summary>
	/// Turns the engine's return codes into the exceptions above.
	/// </summary>
	public static class LLException
	{
		/// <summary>
		/// Returns <paramref name="returnValue"/> when it is no error (zero, positive, or one of the
		/// warnings -996 and -998); throws the matching exception otherwise.
		/// </summary>
		public static int CheckReturn(int returnValue)
		{
			// The warnings are let through before the switch, because otherwise its default branch
			// would throw on them. For example, -998 returns -998, and 5 returns 5.
			if (returnValue >= 0 || returnValue == LlErrorCode.TableChange || returnValue == LlErrorCode.RepeatData)
				return returnValue;

			// The code number starts every message, and each case appends its reason. For example,
			// -18 throws LL_Parameter_Exception with "Engine error -18: invalid parameter.".
			string message = string.Format("Engine error {0}", returnValue);
			switch (returnValue)
			{
				case LlErrorCode.Parameter:
					throw new LL_Parameter_Exception(message + ": invalid parameter.");
				case LlErrorCode.BadExpression:
					throw new LL_Expression_Exception(message + ": invalid expression.");
				case LlErrorCode.CfgNotFound:
					throw new LL_CfgNotFound_Exception(message + ": project file not found.");
				case LlErrorCode.NoProject:
					throw new LL_No_Project_Exception(message + ": no project loaded.");
				case LlErrorCode.CannotCreateTempFile:
					throw new LL_CannotCreateTempFile_Exception(message + ": cannot create a file.");
				case LlErrorCode.NoDestination:
					throw new LL_NoDestination_Exception(message + ": no output destination.");
				case LlErrorCode.InvalidOperation:
					throw new LL_InvalidOperation_Exception(message + ": invalid operation.");
				case LlErrorCode.UnknownProperty:
					throw new LL_UnknownProperty_Exception(message + ": unknown property or object.");
				case LlErrorCode.BadDatabaseStructure:
					throw new LL_BadDatabaseStructure_Exception(message + ": table or relation not declared.");
				// Codes without a case, such as -1 (BadJobHandle), -12 (Printing) or -99
				// (UserAborted), throw the base type with only the number. A caller that catches a
				// specific subtype will not see them.
				default:
					throw new ListLabelException(message);
			}
		}
	}
}
