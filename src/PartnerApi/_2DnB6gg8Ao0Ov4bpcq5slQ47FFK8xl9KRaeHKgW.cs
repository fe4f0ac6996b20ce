/*
 * Changes the flatrate setting from an action string and returns the setting's resulting state in
 * an API object. The action is matched against three strings looked up by number. Each matching
 * branch calls ToggleFlatrate with false: the first only while the flatrate is activated, the
 * second only while it is not, and the third unconditionally. Unmatched actions change nothing.
 */
namespace PartnerApi
{
    class FlatrateCommand
    {
        /// <summary>
        /// Execute is static, so calling it does not run this constructor or its call.
        /// </summary>
        public FlatrateCommand()
        {
            QE9yH4gG5ALOqyIjJtx.PMXS45gtxoSTLQUQ6oT.nx0ZINvzYMsYd();
        }

        public static NntpApp.nntp.api.APIObject Execute
            (string action)
        {
            if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1190))
            {
                if (NntpApp.nntp.AppConfig.Instance.GetFlatrateActivated()
                    )
                {
                    NntpApp.nntp.AppCommands.Instance.ToggleFlatrate(false);
                }
            }
            else if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1200))
            {
                if (!NntpApp.nntp.AppConfig.Instance.
                    GetFlatrateActivated())
                {
                    NntpApp.nntp.AppCommands.Instance.ToggleFlatrate(false);
                }
            }
            else if (action == YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(
                1208))
            {
                NntpApp.nntp.AppCommands.Instance.ToggleFlatrate(false);
            }

            NntpApp.nntp.api.APIObject result = new
                NntpApp.nntp.api.APIObject();

            // Read after any toggle, so the result reports the state that this call left.
            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1224), (object)
                NntpApp.nntp.AppConfig.Instance.GetFlatrateActivated());

            return result;
        }
    }
}
