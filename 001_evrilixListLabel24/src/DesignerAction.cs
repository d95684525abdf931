using System;
using System.ComponentModel;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// A menu item of the host in the designer: the designer asks for its state and reports when it is
	/// chosen. Actions are identified by <see cref="MenuId"/>.
	/// </summary>
	[ToolboxItem(false), DesignTimeVisible(true)]
	[DefaultProperty("MenuId"), DefaultEvent("ExecuteAction")]
	public class DesignerAction : Component
	{
		/// <summary>
		/// Id of the action's menu item in the designer
		/// </summary>
		[DefaultValue(0), Description("Id of the action's menu item in the designer"), Category("Designer")]
		public int MenuId { get; set; }

		/// <summary>
		/// Text of the action's menu item
		/// </summary>
		[DefaultValue(""), Description("Text of the action's menu item"), Category("Designer")]
		public string MenuText { get; set; } = string.Empty;

		/// <summary>
		/// The menu that holds the item, such as "Extras"
		/// </summary>
		[DefaultValue(""), Description("The menu that holds the item"), Category("Designer")]
		public string MenuHierarchy { get; set; } = string.Empty;

		/// <summary>
		/// Occurs when the action was chosen in the designer
		/// </summary>
		[Description("Occurs when the action was chosen in the designer"), Browsable(true)]
		public event EventHandler ExecuteAction;

		/// <summary>
		/// Occurs when the designer asks whether the action is available
		/// </summary>
		[Description("Occurs when the designer asks whether the action is available"), Browsable(true)]
		public event EventHandler<GetActionStateEventArgs> GetActionState;

		protected internal virtual void OnExecuteAction(EventArgs e)
		{
			if (ExecuteAction != null)
				ExecuteAction(this, e);
		}

		/// <summary>Without a handler the args keep the state they were created with.</summary>
		protected internal virtual void OnGetActionState(GetActionStateEventArgs e)
		{
			if (GetActionState != null)
				GetActionState(this, e);
		}
	}

	/// <summary>
	/// Event arguments of <see cref="DesignerAction.GetActionState"/>: the handler sets the state.
	/// </summary>
	public class GetActionStateEventArgs : EventArgs
	{
		public GetActionStateEventArgs(LlActionState actionState)
		{
			ActionState = actionState;
		}

		/// <summary>The state the designer gets for the action.</summary>
		public LlActionState ActionState { get; set; }
	}

	/// <summary>State of a designer action; the value is the designer's answer.</summary>
	public enum LlActionState
	{
		Enabled = 1,
		Disabled = 2
	}
}
