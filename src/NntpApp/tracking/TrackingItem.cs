namespace NntpApp.tracking
{
	/// <summary>
	/// One trackable thing: the element itself (Main), optionally a named part of it and a sub
	/// item (e.g. the button of a layer or the colour of a colour field).
	/// </summary>
	public class TrackingItem
	{
		public object Main;
		public string Part;
		public object Sub;

		public TrackingItem(object main)
			: this(main, null, null)
		{
		}

		public TrackingItem(object main, object sub)
			: this(main, null, sub)
		{
		}

		public TrackingItem(object main, string part, object sub)
		{
			Main = main;
			Part = part;
			Sub = sub;
		}
	}
}
