/*
 * Collects account details for one login as plain public fields with no behaviour. The fields
 * cover role and permission flags, client OS and version with a trial flag, transfer byte counts
 * and upload state.
 */
using System;

namespace NntpApp.nntp.server
{
    public class AdminAccountInfo
    {
        public string Login;

        public bool FoundDatabase;
        public bool AllowRenameGarnefens;
        public bool AllowThumbnails;
        public bool ChatBanned;
        public string Role;
        public string PPType;
        public string PP;

        public string OS;
        public string Version;
        public bool TrialExpired;

        /// <summary>
        /// FoundDatabase and FoundRadius are separate flags, so either group may be filled while
        /// the other keeps its defaults.
        /// </summary>
        public bool FoundRadius;
        public bool RadiusEnabled;
        public bool Flatrate;
        public long BytesDownloaded;
        public long BytesRemaining;
        public long BytesUploaded;
        public bool UploadEnabled;

        public int Flags;
    }
}
