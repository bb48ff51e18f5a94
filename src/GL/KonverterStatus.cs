namespace Brivevik.TELIS.GL
{
	/// <summary>
	/// Holds four independent flags for the converter; all start false and nothing links one flag
	/// to another.
	/// </summary>
	public class KonverterStatus
	{
		private bool bKonverterError;
		private bool bKonverterOnECO;
		private bool bKonverterECOLimitOver;
		private bool bKonverterRunning;

		public KonverterStatus()
		{
			SetKonverterError(false);
			SetKonverterOnECO(false);
			SetKonverterECOLimitOver(false);
			SetKonverterRunning(false);
		}
		/// <summary>
		/// Methode, um den Error-Flag zu setzen.
		/// </summary>
		/// <param name="bWert">true um Error setzen, false um den Error zu löschen</param>
		public void SetKonverterError(bool bWert)
		{
			bKonverterError = bWert;
		}
		/// <summary>
		/// Methode, um den ECO-Flag zu setzen.
		/// </summary>
		/// <param name="bWert">true um ECO setzen, false um den ECO zu löschen</param>
		public void SetKonverterOnECO(bool bWert)
		{
			bKonverterOnECO = bWert;
		}
		/// <summary>
		/// Methode, um den ECO-Limit-Flag zu setzen.
		/// </summary>
		/// <param name="bWert">true um ECO-Limit setzen, false um den ECO-Limit zu löschen</param>
		public void SetKonverterECOLimitOver(bool bWert)
		{
			bKonverterECOLimitOver = bWert;
		}
		/// <summary>
		/// Methode, um den Running-Flag zu setzen.
		/// </summary>
		/// <param name="bWert">true um Running setzen, false um Running zu löschen</param>
		public void SetKonverterRunning(bool bWert)
		{
			bKonverterRunning = bWert;
		}
		/// <summary>
		/// Methode, um zu testen, ob Error angegeben wurde.
		/// </summary>
		/// <returns>true, wenn es einen Error gibt.</returns>
		public bool isKonverterOnError()
		{
			return bKonverterError;
		}
		/// <summary>
		/// Methode, um zu testen, ob ECO angegeben wurde.
		/// </summary>
		/// <returns>true, wenn es ECO gibt.</returns>
		public bool isKonverterOnECO()
		{
			return bKonverterOnECO;
		}
		/// <summary>
		/// Methode, um zu testen, ob ECO-Limit angegeben wurde.
		/// </summary>
		/// <returns>true, wenn es ECO-Limit gibt.</returns>
		public bool isKonverterECOLimitOver()
		{
			return bKonverterECOLimitOver;
		}
		/// <summary>
		/// Methode, um zu testen, ob Running angegeben wurde.
		/// </summary>
		/// <returns>true, wenn es Running gibt.</returns>
		public bool isKonverterRunning()
		{
			return bKonverterRunning;
		}
	}
}
