/*
 * Declares five states with implicit values 0 (Reduziert) to 4 (Test).
 */
namespace Brivevik.TELIS.Konverter {
	public enum enum_State_LOG { Reduziert, Normal, Detail, Debug, Test}
}
