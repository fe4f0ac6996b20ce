using System;

namespace NntpApp.tracking
{
	/// <summary>
	/// Marks a control class that is left out of the path by which tracked elements are named;
	/// its children are named as if they sat in its parent.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class IgnoreInTrackingPathAttribute : Attribute
	{
	}
}
