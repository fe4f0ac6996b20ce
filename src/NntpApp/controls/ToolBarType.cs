namespace NntpApp.controls
{
	/// <summary>
	/// An enumeration declaring the different toolbar types
	/// </summary>
	public enum ToolBarType
	{
		/// <summary>
		/// The original wxWidgets toolbar
		/// </summary>
		WxWidgetsToolbar,

		/// <summary>
		/// A fully customized toolbar in pure Forms.NET
		/// </summary>
		Custom
	}
}
