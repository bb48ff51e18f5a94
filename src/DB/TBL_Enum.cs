using System;

namespace Brivevik.TELIS.DB {
	[Flags]
	public enum enum_SpaltenTyp : long {
		NULL = 0,
		kommtVonDB = 1,
		virtuelleSpalte = 2,
		SystemSpalte = 4,
		UnsichtbareSpalte = 8,
		StandardneuAN = 16,
		SekundärID = 32
	}
	[Flags]
	public enum enum_TabellenTyp : long {
		NULL = 0,
		kommtVonDB = 1,
		virtuelleTabelle = 2,
		SystemTabelle = 4,
		TempTabelle = 8   //temporäre Tabelle zum Verändern(wird nach Ablauf des Kontext gelöscht)
	}
	/// <summary>
	/// The bits combine, for example Schlussrechnung | Sammel gives 2 + 32 = 34.
	/// </summary>
	[Flags]
	public enum enum_RECHSTATE : long {
		NULL = 0,
		Erstrechnung = 1,
		Schlussrechnung = 2,
		Aenderung = 4,
		Beleg = 8,
		Rechnung = 16,
		Sammel = 32,
		Info = 64,
		Manuel = 128,
		GKU = 256,
		TeilNachrichten = 512, //Teilnachrichten(z.B. Sprint->im Input Tab wird jede XDR-Datei als eigene Rechnung angezeigt)
		//nur notwendig für das HP2/SPRINT Validierung(bei retourniermails IDRC in diese spalte schreiben!!!)
		//Dagegen spricht, dass beim Ausschöpfen der Teilnachrichten alle Einträge's gleich sind(Bei Fehler kann das RechKZ nicht mehr draufkommen)
		ersteTeilsendung = 1024,
		letzteTeilsendung = 2048
	}
	[Flags]
	public enum enum_VIEWSTATE {
		/// <summary>
		/// Sichtbar is zero, meaning no Verborgen bit, so HasFlag(Sichtbar) is always true.
		/// </summary>
		Sichtbar = 0,
		Verborgen = 1,
	} 

	[Flags]
	public enum enum_RECH_Freigabe {
		NULL = 0,
		/// <summary>
		/// These are separate bits, so NULL means neither is set and 3 would mean both.
		/// </summary>
		Freigegeben = 1,
		nichtFreigegeben = 2

	}

}
