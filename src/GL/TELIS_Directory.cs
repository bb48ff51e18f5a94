using System;
using System.Windows.Forms;
using System.IO;

namespace Brivevik.TELIS.GL
{
	class TELIS_Directory
	{
		public TELIS_Directory()
		{
		}
		/// <summary>
		/// Methode, um ein Pfad zu bekommen.
		/// Je nach Typ wird automatisch ein Ordner angelegt, wenn es noch nicht exisitiert.
		/// </summary>
		/// <param name="strType">Name des Unterordners.</param>
		/// <returns></returns>
		public static string GetDirectory(string strType)
		{
			// Builds ApplicationData\Brivevik\TELIS\DATA\<strType>, e.g. "Import" gives
			// ...\Brivevik\TELIS\DATA\Import.
			string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			strPath += Path.DirectorySeparatorChar.ToString();
			strPath += "Brivevik";
			strPath += Path.DirectorySeparatorChar.ToString();
			strPath += "TELIS";
			strPath += Path.DirectorySeparatorChar.ToString();
			strPath += "DATA";
			strPath += Path.DirectorySeparatorChar.ToString();
			strPath += strType;

			// Created on first request so callers can write into the returned path straight away.
			if(!Directory.Exists(strPath))Directory.CreateDirectory(strPath);

			return strPath;
		}
		/// <summary>
		/// Methode, um ein Directory anzulegen.
		/// </summary>
		/// <param name="strDirectory">Dirctory, welches angelegt werden soll.</param>
		private void CreateDirectory(string strDirectory)
		{
			if (!Directory.Exists(strDirectory)) Directory.CreateDirectory(strDirectory);
		}
		/// <summary>
		/// Removes characters Windows forbids in file names; the double quote is not in this list
		/// and is kept.
		/// </summary>
		public static string EntferneSonderZeichen(string str_Zeichenfolge)
		{
			str_Zeichenfolge = str_Zeichenfolge.Replace("\\", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace("/", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace(":", "");

			str_Zeichenfolge = str_Zeichenfolge.Replace("*", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace("?", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace("<", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace(">", "");
			str_Zeichenfolge = str_Zeichenfolge.Replace("|", "");

			return str_Zeichenfolge;
		}
	}
}
