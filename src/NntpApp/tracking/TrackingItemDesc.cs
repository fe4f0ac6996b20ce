namespace NntpApp.tracking
{
	/// <summary>
	/// How a tracking item appears in the tracking log: its ID, its visible text and its kind.
	/// </summary>
	public class TrackingItemDesc
	{
		public string ID;
		public string Text;
		public string Type;

		public TrackingItemDesc(string id, string text, string type)
		{
			ID = id;
			Text = text;
			Type = type;
		}
	}
}
