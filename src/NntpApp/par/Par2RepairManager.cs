/*
 * Keeps one open Par2RepairForm per repair key and brings an existing form to the front instead of
 * opening a second. Open derives the key with Getid and registers new forms in a map guarded by a
 * lock on the instance. Closed has to be called when a form closes; otherwise later Open calls for
 * that key would return the closed form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.par
{
    public class Par2RepairManager
    {
        public static Par2RepairManager Instance = new Par2RepairManager();

        private Map<string, Par2RepairForm> dict;

        private Par2RepairManager()
        {
            dict = new Map<string, Par2RepairForm>();
        }

        /// <summary>
        /// A null lookup means no form is open for the key; a minimized form is maximized before
        /// being brought forward. Any exception yields false.
        /// </summary>
        public bool Open(string parfile, List<nntp.Article> articles)
        {
            try
            {
                string id = Getid(parfile);

                Par2RepairForm form;
                lock (this)
                {
                    form = dict[id];
                }
                if (form != null)
                {
                    if (form.WindowState == FormWindowState.Minimized)
                    {
                        form.WindowState = FormWindowState.Maximized;
                    }
                    form.BringToFront();
                }
                else
                {
                    form = new Par2RepairForm(parfile, articles);
                    lock (this)
                    {
                        dict[id] = form;
                    }
                    form.Show();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes only the first key mapped to this form and stops iterating right after the
        /// removal.
        /// </summary>
        public void Closed(Par2RepairForm form)
        {
            lock (this)
            {
                foreach (string id in dict.Keys)
                {
                    if (dict[id] == form)
                    {
                        dict.Remove(id);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// PAR2 files from one recovery set share "REC:" plus the set ID; if the ID can't be read,
        /// the PAR2 basename is used, as for PAR1, and any other file gets "UNIQUE:" plus its full
        /// path.
        /// </summary>
        private string Getid(string file)
        {
            if (Par2Util.IsPar2File(file))
            {
                try
                {
                    MD5Hash id = Par2Reader.GetRecoverySetID(file);
                    if (id != null)
                    {
                        return "REC:" + id.ToString();
                    }
                }
                catch (Exception)
                {
                }
                return "BASE:" + Par2Util.GetPar2Basename(util.FileNameUtil.GetFilenameWithoutFolder(file));
            }
            if (Par2Util.IsPar1File(file))
            {
                return "BASE:" + Par2Util.GetPar1Basename(util.FileNameUtil.GetFilenameWithoutFolder(file));
            }

            return "UNIQUE:" + file;
        }
    }
}
