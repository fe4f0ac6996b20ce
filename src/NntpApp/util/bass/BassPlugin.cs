/*
 * Holds the integer handle that PluginLoad returned; PluginFree passes it back.
 */
namespace NntpApp.util.bass
{
	public class BassPlugin
	{
		public int Handle;

		public BassPlugin(int handle)
		{
			this.Handle = handle;
		}
	}
}
