/*
 * Decides whether a RAR archive is ready to use by checking it against PAR2 verification files.
 * Candidate PAR2 files come from the archive's folder and the download history. Each candidate is
 * kept only if its file list names the archive. Listed archive files are then checked on disk for
 * presence and recorded size, and any mismatch opens the repair manager on the best-scored PAR2
 * file. If no size record exists, large archives prompt the user to search for PAR2 files, while
 * small ones pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.forms;
using NntpApp.util;
using NntpApp.nntp.verify;
using NntpApp.nntp.rar;
using NntpApp.par;
namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Summary description for CheckRarComplete.
	/// </summary>
	public class CheckRarComplete
	{
		private CheckRarComplete()
		{
		}

		private static XResource res = new XResource("NntpApp.nntp.rar.CheckRarComplete");

		/// <summary>
		/// Returns true when extraction may proceed, and false when repair was started or a search
		/// was opened. An error reading one PAR2 file is logged and that file is skipped.
		/// </summary>
		public static bool VerifyPARFilesForRar(string filename)
		{
			string folder = FileNameUtil.GetFolder(filename);
			List<string> par2Files = GetPAR2Filenames(filename);
			bool foundSizeCheck = false;
			bool needRepair = false;
			string repairFilename = null;
			int repairFilenameScore = 0;
			foreach (string par2Filename in par2Files)
			{
				string currentPar2Filename = par2Filename;
				try
				{
					List<VerifyFileInfo> par2Files2 = VerifyManager.ListFiles(currentPar2Filename);
					if (!IsInList(par2Files2, filename))
					{
						continue;
					}
					// From here on, the PAR2 path may point into the archive's folder, and that
					// path is the one scored and handed to repair.
					currentPar2Filename = MoveToDirectoryIfNeeded(currentPar2Filename, folder);
					foreach (VerifyFileInfo par2File in par2Files2)
					{
						if (!FileNameUtil.IsArchiveFile(par2File.Filename))
						{
							continue;
						}
						if (par2File.IsSize)
						{
							foundSizeCheck = true;
						}
						if (!IsSameSize(par2File, folder))
						{
							needRepair = true;
							// Lower scores win, so among several damaged sets a name ending
							// .vol000+002.par2 (score 1) is chosen over a plain .par2 (score 5).
							// The break stops checking this set after its first mismatch.
							int currentPar2Filename2 = FilenameScore(currentPar2Filename);
							if (currentPar2Filename2 < repairFilenameScore || repairFilename == null)
							{
								repairFilename = currentPar2Filename;
								repairFilenameScore = currentPar2Filename2;
							}
							break;
						}
					}
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
			}
			if (needRepair)
			{
				Par2RepairManager.Instance.Open(repairFilename, null);
				return false;
			}
			if (foundSizeCheck)
			{
				return true;
			}
			long filesizeOfRar = GetFilesizeOfRar(filename);
			// A total size across all volumes below 10485760 bytes (10 MiB) is accepted without a
			// size check.
			if (filesizeOfRar < 10485760)
			{
				return true;
			}
			DialogResult dialogResult = MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, res.GetString("PARMissingMsg").Replace("{%PARFILE}", repairFilename), res.GetString("PARMissingTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dialogResult == DialogResult.Yes)
			{
				SearchForNeededFiles(filename);
				return false;
			}
			if (dialogResult == DialogResult.No)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns p unchanged if the file is missing, already in folder (compared
		/// case-insensitively), or any step throws. Returns the existing copy if one is already in
		/// folder, and otherwise the moved file's new path.
		/// </summary>
		private static string MoveToDirectoryIfNeeded(string p, string folder)
		{
			try
			{
				if (!File.Exists(p))
				{
					return p;
				}
				string str = FileNameUtil.GetFolder(p);
				if (str.ToLower() == folder.ToLower())
				{
					return p;
				}
				string str2 = folder + FileNameUtil.GetFilenameWithoutFolder(p);
				if (File.Exists(str2))
				{
					return str2;
				}
				File.Move(p, str2);
				return str2;
			}
			catch (Exception)
			{
				return p;
			}
		}

		private static void SearchForNeededFiles(string filename)
		{
			string baseName = UnRarUtil.GetBaseName(filename);
			if (baseName != null)
			{
				string realURI = ZalraDorLink.NewSearchFileLink("\"" + baseName + ".par2\"", "Verify RAR").ToString();
				ZalradorLinkUtil.OpenLink(ZalraDor.forms.ZalraDorForm.Instance, realURI, false);
			}
		}

		private static bool IsInList(List<VerifyFileInfo> fileInfos, string a)
		{
			a = FileNameUtil.GetFilenameWithoutFolder(a).ToLower();
			foreach (VerifyFileInfo current in fileInfos)
			{
				if (current.Filename.ToLower() == a)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Get all .par2 files in directory and
		///	in DownloadHistory. Those not belonging to this .rar file get filtered
		/// </summary>
		private static List<string> GetPAR2Filenames(string filename)
		{
			string baseName = UnRarUtil.GetBaseName(filename);
			if (baseName == null)
			{
				return new List<string>();
			}
			baseName = baseName.ToLower();
			List<string> list = new List<string>();
			try
			{
				string folder = FileNameUtil.GetFolder(filename);
				list.AddRange(Find(baseName, Directory.GetFiles(folder)));
				list.AddRange(Find(baseName, DownloadHistory.Instance.GetAllFiles(true)));
			}
			catch (Exception)
			{
			}
			return ListUtil.RemoveDuplicates<string>(list);
		}

		/// <summary>
		/// Keeps only verification files whose lower-cased bare name starts with the shortened base
		/// name. The base name must already be lower case, as GetPAR2Filenames supplies it.
		/// </summary>
		private static List<string> Find(string baseName, IEnumerable filenames)
		{
			baseName = ShortenName4(baseName);
			List<string> list = new List<string>();
			foreach (string current in filenames)
			{
				if (VerifyUtil.IsVerifyFile(current))
				{
					string baseName2 = FileNameUtil.GetFilenameWithoutFolder(current);
					if (baseName2.ToLower().StartsWith(baseName))
					{
						list.Add(current);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Keeps the first half of the name but never fewer than 4 characters: 12 characters become
		/// 6, and a 3-character name stays whole.
		/// </summary>
		private static string ShortenName4(string a)
		{
			int num = System.Math.Max(4, a.Length / 2);
			if (num < a.Length)
			{
				a = a.Substring(0, num);
			}
			return a;
		}

		/// <summary>
		/// A missing file always fails. A present file passes unless the PAR2 data records a
		/// positive size that differs from its length, and errors count as failure.
		/// </summary>
		private static bool IsSameSize(VerifyFileInfo p, string folder)
		{
			bool result;
			try
			{
				string filename = System.IO.Path.Combine(folder, p.Filename);
				if (!File.Exists(filename))
				{
					result = false;
				}
				else
				{
					if (p.IsSize && p.Size > 0)
					{
						FileInfo fileInfo = new FileInfo(System.IO.Path.Combine(folder, p.Filename));
						long length = fileInfo.Length;
						if (p.Size != length)
						{
							result = false;
							return result;
						}
					}
					result = true;
				}
			}
			catch (System.Exception ex)
			{
				AppLog.Log(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// If one volume cannot be read, the error is logged and the partial sum so far is
		/// returned.
		/// </summary>
		private static long GetFilesizeOfRar(string filename)
		{
			long num = 0L;
			try
			{
				foreach (string filename2 in UnRarUtil.GetAllFiles(filename))
				{
					num += new FileInfo(filename2).Length;
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
			return num;
		}

		/// <summary>
		/// Ranks PAR2 names case-insensitively for choosing a repair file, lower being preferred; a
		/// name matching none of the four suffixes gets 5.
		/// </summary>
		private static int FilenameScore(string a)
		{
			a = a.ToLower();
			if (a.EndsWith(".vol000+002.par2"))
			{
				return 1;
			}
			if (a.EndsWith(".vol000+001.par2"))
			{
				return 2;
			}
			if (a.EndsWith(".volumesplit.par2"))
			{
				return 3;
			}
			if (a.EndsWith(".dos.par2"))
			{
				return 4;
			}
			return 5;
		}
	}
}
