using System;
using System.Collections.Generic;

namespace Brivevik.TELIS.GL
{
	/// <summary>	
	/// 
	/// ==========================
	/// Kurzbeschreibung
	/// ==========================
	/// === Alle zu nutzende Methoden ist von der Mutterklasse List<string> geerbt ===	
	///
	/// ==========================
	/// Folgende Erweiterung wurden erstellt
	/// ==========================
	/// AddWithCheck - Dadurch das nur Text nicht '' dahin kommt, damit nicht immer im Code für alle Add von Text abgefragt werden muss, ob "eintrag" != '' ist !
	/// 
	/// </summary>
	public class ExtendedListString : List<string>
	{
		/// <summary>
		/// Throws on a null argument since Equals is called on it; only empty strings are dropped.
		/// </summary>
		public void AddWithCheck(string _str_Text)
		{
			if (!_str_Text.Equals(string.Empty))
			{
				this.Add(_str_Text);
			}
		}
	}
}
