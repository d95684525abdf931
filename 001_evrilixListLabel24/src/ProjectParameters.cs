using evrilix.ListLabel24.Dom;

namespace evrilix.ListLabel24
{
	/// <summary>The project parameters of a component's job.</summary>
	public class ProjectParameters
	{
		internal ProjectParameters(LlCore core) { }

		/// <summary>Names of the predefined project parameters.</summary>
		internal static class ProjectParameterEnum
		{
			internal static string GetString(LlProjectParameter parameter)
			{
				return parameter.ToString();
			}
		}
	}
}
