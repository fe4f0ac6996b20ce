using System;

namespace NntpApp.tracking
{
	/// <summary>
	/// Marks a control class whose clicks are never tracked.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class DisableTrackingAttribute : Attribute
	{
	}
}
