/*
 * Wraps SharpZipLib. It extracts every file entry of an archive into a folder, optionally with a
 * password, and it adds files to a new or existing archive. The archive path comes from a
 * constructor, and the extract path from a constructor, the property or ExtractAll(string). The
 * parameterless constructor leaves the archive path null.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;

namespace Brivevik.TELIS.GL
{
	class TZip
	{
		protected string str_ZipFile;

		public TZip()
		{
		}
		public TZip(string strZipFile)
		{
			init(strZipFile, "");
		}
		public TZip(string strZipFile, string strPasswort)
		{
			init(strZipFile, strPasswort);
		}
		public TZip(string strZipFile, string strExtractPath, string strPasswort)
		{
			init(strZipFile, strPasswort);
			str_ExtractPath = strExtractPath;
		}
		private void init(string strZipFile, string strPassword)
		{
			str_ZipFile = strZipFile;
			str_Password = strPassword;
		}

		public string str_ExtractPath { get; set; }
		public string str_Password { get; set; }

		public void ExtractAll()
		{
			doExtract();
		}
		public void ExtractAll(string strExtractPath)
		{
			str_ExtractPath = strExtractPath;
			doExtract();
		}
		public static void extractall(string strZipFile, string strExtractPath, string strPasswort)
		{
			TZip TZip = new TZip(strZipFile, strExtractPath, strPasswort);
			TZip.ExtractAll();
		}
		/// <summary>
		/// Extracts only file entries; folder entries are skipped, and the folders of a file are
		/// created before it is written.
		/// </summary>
		protected void doExtract()
		{
			// open the zip file for reading
			using (ZipFile ZipFile = new ZipFile(File.OpenRead(str_ZipFile)))
			{
				// A null or empty password leaves the archive's password unset.
				if (str_Password != null && !str_Password.Equals(String.Empty))
				{
					ZipFile.Password = str_Password;
				}

				foreach (ZipEntry ZipEntry in ZipFile)
				{

					// we only extract file entries
					if (!ZipEntry.IsFile) continue;

					string strFile = Path.Combine(str_ExtractPath, ZipEntry.Name);

					// only write entries that stay within the extract path
					if (!LiegtImOrdner(str_ExtractPath, strFile)) continue;

					// The folders are created from the fully resolved path, so nested entry names
					// get their subfolders.
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strFile)));

					using (Stream fsSenke = ZipFile.GetInputStream(ZipEntry))
					{
						using (FileStream fsZiel = File.Create(strFile))
						{
							// copy takte directly from one stream to the other
							fsSenke.CopyTo(fsZiel);
						}
					}
				}
			}
		}
		/// <summary>
		/// Compares resolved full paths, ignoring case. The separator is appended so that a base
		/// such as "C:\out" gives "C:\out\". As a result, "C:\outside\a.txt" is rejected, while
		/// "C:\out\sub\a.txt" is accepted. An empty or null folder means the current directory.
		/// </summary>
		private static bool LiegtImOrdner(string strOrdner, string strDatei)
		{
			string strBasis = Path.GetFullPath(string.IsNullOrEmpty(strOrdner) ? "." : strOrdner);
			if (!strBasis.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				strBasis += Path.DirectorySeparatorChar;
			}
			string strZiel = Path.GetFullPath(strDatei);
			return strZiel.StartsWith(strBasis, StringComparison.OrdinalIgnoreCase);
		}
		public void AddFile(string[] allFiles)
		{
			// Opens the archive if it exists, otherwise creates it.
			using (ZipFile ZipFile = File.Exists(str_ZipFile) ? new ZipFile(str_ZipFile) : ICSharpCode.SharpZipLib.Zip.ZipFile.Create(str_ZipFile))
			{
				byte[] buf = new byte[4096];
				ZipFile.BeginUpdate();

				foreach (string file in allFiles)
				{
					// Only the file name is kept, so every added file lands at the archive root.
					ZipEntry newEntry = new ZipEntry(Path.GetFileName(file));
					newEntry.DateTime = DateTime.Now;
					ZipFile.Add(new StaticDiskDataSource(file), newEntry);
				}
				// The queued additions are written only here. An exception before this point
				// leaves the archive as it was.
				ZipFile.CommitUpdate();
			}
		}
	}
}
