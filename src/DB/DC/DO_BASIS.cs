/*
 * Defines DataColumn subclasses that carry two extra properties and a column-type flag, plus a
 * Clone that copies them. The base constructor sets SpaltenTyp to NULL; each subclass constructor
 * runs after it and presets the column's settings, such as its data type. Clone rebuilds a column
 * of the same runtime type, so these presets come back first and are then overwritten by the
 * copied settings.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
namespace Brivevik.TELIS.DB.DC {
	#region DO_BASIS 

	public class DO_BASIS : DataColumn, ICloneable {
		//Eigenschaft: ErlaubeSummeUeber
		public bool bo_ErlaubeSummeUeber { get; set; }

		//Eigenschaft: MutterTabellenName
		public string str_MutterTabellenName { get; set; }

		/// <summary>
		/// Backing store for SpaltenTyp; enum_SpaltenTyp is a flags enum, so it can hold combined
		/// values.
		/// </summary>
		private enum_SpaltenTyp _enum_SpaltenTyp;

		public DO_BASIS() {
			this.SpaltenTyp = enum_SpaltenTyp.NULL;
		}

		public enum_SpaltenTyp SpaltenTyp {
			get { return (this._enum_SpaltenTyp); }
			set { this._enum_SpaltenTyp = value; }
		}

		/// <summary>
		/// Creates a new column of the same type with the settings of this column. The clone
		/// belongs to no table.
		/// </summary>
		public object Clone() {
			//Klon der Spalte erstellen
			DO_BASIS clone = (DO_BASIS)Activator.CreateInstance(this.GetType());
			// Activator.CreateInstance needs a public parameterless constructor on the runtime
			// type, and that constructor's presets are replaced by the copies that follow.
			clone.ColumnName = this.ColumnName;
			clone.Caption = this.Caption;
			clone.DataType = this.DataType;
			clone.DateTimeMode = this.DateTimeMode;
			clone.AllowDBNull = this.AllowDBNull;
			clone.MaxLength = this.MaxLength;
			clone.DefaultValue = this.DefaultValue;
			clone.AutoIncrement = this.AutoIncrement;
			clone.AutoIncrementSeed = this.AutoIncrementSeed;
			clone.AutoIncrementStep = this.AutoIncrementStep;
			clone.Unique = this.Unique;
			clone.ReadOnly = this.ReadOnly;
			clone.ColumnMapping = this.ColumnMapping;
			clone.Prefix = this.Prefix;
			clone.Expression = this.Expression;
			// Extended properties are copied entry by entry, so reference-type values end up
			// shared by both columns.
			foreach (System.Collections.DictionaryEntry eintrag in this.ExtendedProperties) {
				clone.ExtendedProperties[eintrag.Key] = eintrag.Value;
			}
			// These members are not part of DataColumn, so they must be copied by hand or the
			// clone keeps its constructor's values.
			clone.bo_ErlaubeSummeUeber = this.bo_ErlaubeSummeUeber;
			clone.str_MutterTabellenName = this.str_MutterTabellenName;
			clone.SpaltenTyp = this.SpaltenTyp;

			//..und Reference des Clons zurückgeben
			return clone;
		}
		
	}
	#endregion

	#region DO_BO_BASIS
	public class DO_BO_BASIS : DO_BASIS {
		public DO_BO_BASIS() {
			this.DataType = typeof(bool);
			this.SpaltenTyp = enum_SpaltenTyp.SystemSpalte;
		}
	}
	#endregion

	#region DO_ID_PK_BASIS
	public class DO_ID_PK_BASIS : DO_BASIS {
		public DO_ID_PK_BASIS() {
			this.AllowDBNull = false;
			this.DataType = typeof(long);
			// With Unique set, the owning table rejects repeated values once the column is added;
			// together with AllowDBNull false, every row needs a distinct value.
			this.Unique = true;
			this.SpaltenTyp = enum_SpaltenTyp.SystemSpalte;
		}
	}
	#endregion

	#region DO_ID_FREMD_BASIS
	public class DO_ID_FREMD_BASIS : DO_BASIS {
		public DO_ID_FREMD_BASIS() {
			this.AllowDBNull = true;
			this.DataType = typeof(long);
			this.Unique = false;
			this.SpaltenTyp = enum_SpaltenTyp.SystemSpalte;
		}

	}
	#endregion

	#region   DO_CURRENCY_BASIS
	/// <summary>
	/// Leaves SpaltenTyp at NULL from the base constructor, unlike the boolean, ID and string
	/// column types.
	/// </summary>
	public class DO_CURRENCY_BASIS : DO_BASIS {
		public DO_CURRENCY_BASIS() {
			this.AllowDBNull = true;
			this.Unique = false;
			this.DataType = typeof(Decimal);
		}
	}
	#endregion

	#region   DO_TS_NULL_BASIS
	/// <summary>
	/// Also leaves SpaltenTyp at NULL.
	/// </summary>
	public class DO_TS_NULL_BASIS : DO_BASIS {
		public DO_TS_NULL_BASIS() {
			this.AllowDBNull = true; 
			this.DataType = typeof(DateTime);
			this.Unique = false;
		}
	}
	#endregion

	#region   DO_VC_BASIS
	public class DO_VC_BASIS : DO_BASIS {
		public DO_VC_BASIS(){
			this.AllowDBNull = true;
			this.DataType = typeof(String);
			this.Unique = false;
			this.SpaltenTyp = enum_SpaltenTyp.SystemSpalte;

		}
	}
	#endregion

}
