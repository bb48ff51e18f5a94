/*
 * Lists configuration keys as members of a long-based enum that mixes implicit and explicit
 * numbering. Members from iDecimalPlaces to bSchreibeStammfeldKST_ARC take implicit values 0 to
 * 51, while the later groups pin their values, so their place in the list does not decide their
 * number. The explicit blocks are 54 to 61, 64 to 104, 4052 to 4063 and 4113 to 4127; none
 * overlaps another or the implicit range, and 52, 53, 62 and 63 stay free.
 */
namespace Brivevik.TELIS.GL
{

	public enum enum_GLConfig : long
	{
		/// <summary>
		/// Implicit numbering starts here at 0; adding, removing or moving any member up to
		/// bSchreibeStammfeldKST_ARC renumbers every implicit member after it.
		/// </summary>
		iDecimalPlaces,
		dDBVersionsDatum,
		bDuplikat_DTM_Einlesen,
		bDuplikat_DTF_Einlesen,
		bDuplikat_ARC_Einlesen,
		bDuplikat_MMO_Einlesen,
		bAbrechnungszeitraum,
		bMSN,
		iTeilrabatt_DTM,
		iTeilrabatt_DTK,
		iTeilrabatt_ARC,
		iTeilrabatt_MMO,
		bRzD,
		bRzD_SYS,
		bRzD_MMO,
		bRzD_ARC,
		iSRA,
		iSRA_DTM,
		/// <summary>
		/// Example: bSchreibeStammfeld1_DTM is the nineteenth member, so it gets 18, and
		/// bSchreibeStammfeldKST_DTM gets 28.
		/// </summary>
		bSchreibeStammfeld1_DTM,
		bSchreibeStammfeld2_DTM,
		bSchreibeStammfeld3_DTM,
		bSchreibeStammfeld4_DTM,
		bSchreibeStammfeld5_DTM,
		bSchreibeStammfeld6_DTM,
		bSchreibeStammfeld7_DTM,
		bSchreibeStammfeld8_DTM,
		bSchreibeStammfeld9_DTM,
		bSchreibeStammfeld10_DTM,
		bSchreibeStammfeldKST_DTM,
		bSchreibeStammfeld1_DTF,
		bSchreibeStammfeld2_DTF,
		bSchreibeStammfeld3_DTF,
		bSchreibeStammfeld4_DTF,
		bSchreibeStammfeld5_DTF,
		bSchreibeStammfeld6_DTF,
		bSchreibeStammfeld7_DTF,
		bSchreibeStammfeld8_DTF,
		bSchreibeStammfeld9_DTF,
		bSchreibeStammfeld10_DTF,
		bSchreibeStammfeldKST_DTF,


		/// <summary>
		/// The implicit count continues at 40 after bSchreibeStammfeldKST_DTF (39); blank lines do
		/// not affect numbering.
		/// </summary>
		iSRA_ARC,
		bSchreibeStammfeld1_ARC,
		bSchreibeStammfeld2_ARC,
		bSchreibeStammfeld3_ARC,
		bSchreibeStammfeld4_ARC,
		bSchreibeStammfeld5_ARC,
		bSchreibeStammfeld6_ARC,
		bSchreibeStammfeld7_ARC,
		bSchreibeStammfeld8_ARC,
		bSchreibeStammfeld9_ARC,
		bSchreibeStammfeld10_ARC,
		bSchreibeStammfeldKST_ARC,
		/// <summary>
		/// Explicit values begin here at 4052, leaving a gap after 51.
		/// </summary>
		iSRA_MMO = 4052,
		bSchreibeStammfeld1_MMO = 4053,
		bSchreibeStammfeld2_MMO = 4054,
		bSchreibeStammfeld3_MMO = 4055,
		bSchreibeStammfeld4_MMO = 4056,
		bSchreibeStammfeld5_MMO = 4057,
		bSchreibeStammfeld6_MMO = 4058,
		bSchreibeStammfeld7_MMO = 4059,
		bSchreibeStammfeld8_MMO = 4060,
		bSchreibeStammfeld9_MMO = 4061,
		bSchreibeStammfeld10_MMO = 4062,
		bSchreibeStammfeldKST_MMO = 4063,

		//VST
		bDuplikat_VST_Einlesen = 64, 
		/// <summary>
		/// A member inserted without a value takes its predecessor's value plus one; for example,
		/// one added right after bRzD_VST would get 66 and duplicate iTeilrabatt_VST.
		/// </summary>
		bRzD_VST = 65,
		iTeilrabatt_VST = 66,
		iSRA_VST = 67,

		bSchreibeStammfeld1_VST = 68,
		bSchreibeStammfeld2_VST = 69,
		bSchreibeStammfeld3_VST = 70,
		bSchreibeStammfeld4_VST = 71,
		bSchreibeStammfeld5_VST = 72,
		bSchreibeStammfeld6_VST = 73,
		bSchreibeStammfeld7_VST = 74,
		bSchreibeStammfeld8_VST = 75,
		bSchreibeStammfeld9_VST = 76,
		bSchreibeStammfeld10_VST = 77,
		bSchreibeStammfeldKST_VST = 78,
		bAbrechnungszeitraum_VST = 79,
		bAbrechnungszeitraum_VST_EVN = 80,

		//DTF
		iBKTO_DTF = 81,	
		iBKTO_DTM = 82,

		//Tobaccowholesale: X400-Mailverarbeitung
		bDuplikat_TWO_Einlesen = 83,
		bRzD_TWO = 84,
		iTeilrabatt_TWO = 85,
		iSRA_TWO = 86,

		bSchreibeStammfeld1_TWO = 87,
		bSchreibeStammfeld2_TWO = 88,
		bSchreibeStammfeld3_TWO = 89,
		bSchreibeStammfeld4_TWO = 90,
		bSchreibeStammfeld5_TWO = 91,
		bSchreibeStammfeld6_TWO = 92,
		bSchreibeStammfeld7_TWO = 93,
		bSchreibeStammfeld8_TWO = 94,
		bSchreibeStammfeld9_TWO = 95,
		bSchreibeStammfeld10_TWO = 96,
		bSchreibeStammfeldKST_TWO = 97,
		bAbrechnungszeitraum_TWO = 98,
		bAbrechnungszeitraum_TWO_EVN = 99,

		//SYS
		bDuplikat_SYS_Einlesen = 100,

		//TMX(CSV)
		bAbrechnungszeitraum_TMX = 101,

		//BTC
		bDuplikat_BTC_Einlesen = 102,

		//ARC
		bAbrechnungszeitraum_ARC = 103,

		//DTM
		bFKTOUmwandelnzuLangen_DTM = 104,

		/// <summary>
		/// These values, 54 to 61, sit below the 64-and-up block although they are listed after it;
		/// C# uses explicit values as written, whatever their order.
		/// </summary>
		bo_StammAktualisierenPruefeAufBeleg = 54,
		bo_AupiAktiv = 55,
	 	bo_AupiRekProtokollVersenden = 56,
		bo_AupiEXBUDurchfuehren = 57,

		bo_HWV_Device_Template = 58,
		bo_DetailrechnungAllesErstellen  = 59,
		bo_DetailrechnungBelegErstellen  = 60,
		bo_DetailrechnungDeckblattErstellen = 61,
		
		//MDV
		bDuplikat_MDV_Einlesen = 4113,
		/// <summary>
		/// The MDV block runs from 4113 to 4127, one value per member in listing order.
		/// </summary>
		bRzD_MDV = 4114,
		iTeilrabatt_MDV = 4115,
		iSRA_MDV = 4116,
		bSchreibeStammfeld1_MDV = 4117,
		bSchreibeStammfeld2_MDV = 4118,
		bSchreibeStammfeld3_MDV = 4119,
		bSchreibeStammfeld4_MDV = 4120,
		bSchreibeStammfeld5_MDV = 4121,
		bSchreibeStammfeld6_MDV = 4122,
		bSchreibeStammfeld7_MDV = 4123,
		bSchreibeStammfeld8_MDV = 4124,
		bSchreibeStammfeld9_MDV = 4125,
		bSchreibeStammfeld10_MDV = 4126,
		bSchreibeStammfeldKST_MDV = 4127

	};
	/// <summary>
	/// These three enums number their options explicitly from 0.
	/// </summary>
	public enum enum_Konverter_BKTO { Kundenreferenznummer = 0, Kundennummer = 1, Vertragspartnernummer = 2 };
	public enum enum_Konverter_Sammelrechnung { Nicht_Einlesen = 0, Nur_Einlesen = 1, Einlesen_und_Auswerten = 2 };
	/// <summary>
	/// Aus is 0, so a default-initialized field of this type holds Aus.
	/// </summary>
	public enum enum_Konverter_TeilRabatt { Aus = 0, Netto = 1, Variable = 2, Fix = 3 };


}
