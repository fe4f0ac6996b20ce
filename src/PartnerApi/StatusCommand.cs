/*
 * Gathers the application's current download status into one API object for a caller. It reads a
 * single statistics object from the server status instance. It then sets ten entries, each keyed
 * by a string from the same numbered lookup, mixing values from that statistics object with the
 * pause flag, the version and two configuration settings.
 */
using System;

namespace PartnerApi
{
    static class StatusCommand
    {
        public static NntpApp.nntp.api.APIObject Execute()
        {
            // Fetched once, so every statistics entry below is read from this same returned
            // object.
            NntpApp.nntp.server.ServerStatus.Statistics statistics =
                NntpApp.nntp.server.ServerStatus.Instance.GetStatistics();

            NntpApp.nntp.api.APIObject result = new
                NntpApp.nntp.api.APIObject();

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1292),
                NntpApp.nntp.server.Partner.Instance.GetVersion());

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1310), (object)
                NntpApp.nntp.AppEvents.IsPaused);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1324), (object)
                statistics.ProgressPercent);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1358), (object)
                statistics.SizeLeft);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1386), (object)
                statistics.BytesReceived);

            // Speed is explicitly converted to Int64 before it is stored, unlike the other
            // statistics values, which are passed as they are.
            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1416), (object)
                (Int64)statistics.Speed);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1430),
                statistics.TimeLeftText);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1450),
                statistics.AccountStatus);

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1480), (object)
                NntpApp.nntp.AppConfig.Instance.GetFlatrateActivated());

            result.Set(YHfIbbgSAb5AyMtnEs1.V9pYPygvERYOoEhBPjc.wYrgR3A55(1500),
                NntpApp.nntp.AppConfig.Instance.GetDownloadFolder());

            return result;
        }
    }
}
