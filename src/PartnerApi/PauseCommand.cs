/*
 * Sets the download pause state from an action string and returns the resulting state in an API
 * object. The action is compared with three strings looked up by number. An action that matches
 * none of them leaves the state unchanged, but the report is still produced.
 */
namespace PartnerApi
{
    static class PauseCommand
    {
        public static NntpApp.nntp.api.APIObject Execute
            (string action)
        {
            if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1244))
            {
                NntpApp.nntp.AppEvents.SetPauseDownloads(false);
            }
            else if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1254))
            {
                NntpApp.nntp.AppEvents.SetPauseDownloads(true);
            }
            else if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1262))
            {
                NntpApp.nntp.AppEvents.TogglePauseDownloads();
            }

            // Built after any change, so the reported flag reflects the state this call left
            // behind.
            NntpApp.nntp.api.APIObject result = new
                NntpApp.nntp.api.APIObject();

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1278), (object)
                NntpApp.nntp.AppEvents.IsPaused);

            return result;
        }
    }

}
