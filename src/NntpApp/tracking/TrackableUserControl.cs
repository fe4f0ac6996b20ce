using System.Collections.Generic;
using System.Windows.Forms;

namespace NntpApp.tracking
{
	/// <summary>
	/// A user control that takes part in tracking: its child controls are walked for trackable
	/// items and it is described by its name and text.
	/// </summary>
	public class TrackableUserControl : UserControl, ITrackable
	{
		public TrackableUserControl()
		{
		}

		#region ITrackable

		public virtual void GetTrackableItems(TrackingItems trackables, List<object> children)
		{
			foreach (Control child in Controls)
				children.Add(child);
		}

		public virtual void EnableTracking()
		{
			TrackingManager.Instance.EnableTracking(Parent, this);
		}

		public virtual TrackingItemDesc GetDescription(TrackingItem subItem)
		{
			return new TrackingItemDesc(Name, Text, null);
		}

		#endregion
	}
}
