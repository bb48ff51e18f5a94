/*
 * Edits and stores the settings of the TWO converter. On Load, the summary-invoice combo is filled
 * with every enum value, and then ladeEinstellungen copies the stored GL_Config values (all under
 * key 0) into the controls. SpeicherEinstellungen writes them back, sets DialogResult.Yes and
 * closes the form. The partial-discount checkbox enables or disables the three radio buttons, and
 * their choice is stored as one enum integer, or as Aus when the box is unchecked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;

namespace Brivevik.TELIS.Dialogs
{
	public class Konverter_TWO_Dialog : Konverter_Dialog
	{
		private CheckBox cbk_Dublikat;
		private ComboBox cmb_Sammelrechnungen;
		private Label lbl_Sammelrechnungen;
		private CheckBox cbk_Kst;
		private CheckBox cbk_Stam2;
		private CheckBox cbk_Stam5;
		private GroupBox grp_StammdatenAusDemEdifactEinlesen;
		private CheckBox cbk_NachDatum;
		private GroupBox grp_Rabatte_nach;
		private RadioButton rb_Rabatt_FIX;
		private RadioButton rb_Rabatt_VAR;
		private RadioButton rb_Rabatt_NET;
		private CheckBox cbk_Stam10;
		private CheckBox cbk_Stam9;
		private CheckBox cbk_Stam8;
		private CheckBox cbk_Stam7;
		private CheckBox cbk_bTeilrabatt;
		private IContainer components = null;

		public Konverter_TWO_Dialog()
		{
			Initaliesiere();
		}

		/// <summary>
		/// The base receives the fixed module string "TWO" rather than the _str_Modul argument.
		/// </summary>
		public Konverter_TWO_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL_Config _GL_Config)
			: base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "TWO", _GL_Config)
		{
			Initaliesiere();
		}

		/// <summary>
		/// InitializeComponent must run first so the controls exist before the form is handed to
		/// the translator and its title is set.
		/// </summary>
		protected void Initaliesiere()
		{
			InitializeComponent();
			// Field names from the config command are registered only when a config exists, but
			// the translation of the form runs in either case.
			if (GL_Config != null)
				new translatorData().AddFeldNamentoDIC(GL_Config.GetComand());
			translator.GetObjectString(this);
			setTitelText(str_Modul);
		}

		private void Konverter_TWO_Dialog_Shown(object sender, EventArgs e)
		{
		}

		protected override void ladeEinstellungen()
		{
			base.ladeEinstellungen();
			// This only selects an entry because the Load handler sets the combo's DataSource to
			// the enum values before calling this method.
			cmb_Sammelrechnungen.SelectedItem = (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_TWO, 0L);
			cbk_Dublikat.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_TWO_Einlesen, 0L);
			cbk_NachDatum.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bRzD_TWO, 0L);
			// The checkbox is set before the radio buttons because changing it fires
			// cbk_bTeilrabatt_CheckedChanged, which checks VAR. The radio assignments that follow
			// then replace that default with the stored mode. Unknown stored values are handled
			// like Aus.
			switch ((enum_Konverter_TeilRabatt)GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_TWO, 0L))
			{
				case enum_Konverter_TeilRabatt.Netto:
					cbk_bTeilrabatt.Checked = true;
					rb_Rabatt_NET.Checked = true;
					rb_Rabatt_FIX.Checked = false;
					rb_Rabatt_VAR.Checked = false;
					break;
				case enum_Konverter_TeilRabatt.Fix:
					cbk_bTeilrabatt.Checked = true;
					rb_Rabatt_NET.Checked = false;
					rb_Rabatt_FIX.Checked = true;
					rb_Rabatt_VAR.Checked = false;
					break;
				case enum_Konverter_TeilRabatt.Variable:
					cbk_bTeilrabatt.Checked = true;
					rb_Rabatt_NET.Checked = false;
					rb_Rabatt_FIX.Checked = false;
					rb_Rabatt_VAR.Checked = true;
					break;
				case enum_Konverter_TeilRabatt.Aus:
				default:
					cbk_bTeilrabatt.Checked = false;
					rb_Rabatt_NET.Checked = false;
					rb_Rabatt_FIX.Checked = false;
					rb_Rabatt_VAR.Checked = false;
					break;
			}
			cbk_Kst.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_TWO, 0L);
			cbk_Stam2.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_TWO, 0L);
			cbk_Stam5.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_TWO, 0L);
			cbk_Stam7.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld7_TWO, 0L);
			cbk_Stam8.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld8_TWO, 0L);
			cbk_Stam9.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld9_TWO, 0L);
			cbk_Stam10.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld10_TWO, 0L);
		}

		protected override void SpeicherEinstellungen()
		{
			// Needs a selected combo item: the item is unboxed to the enum and stored as an
			// integer.
			GL_Config.setVCWert(enum_GLConfig.iSRA_TWO, 0L, (int)(enum_Konverter_Sammelrechnung)cmb_Sammelrechnungen.SelectedItem);
			GL_Config.setVCWert(enum_GLConfig.bRzD_TWO, 0L, cbk_NachDatum.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bDuplikat_TWO_Einlesen, 0L, cbk_Dublikat.Checked.ToString());
			// Radio buttons in one group box exclude each other, so at most one of these writes
			// runs. If the box is checked but no radio button is selected, iTeilrabatt_TWO keeps
			// its earlier value. Example: box checked and FIX selected stores Fix.
			if (cbk_bTeilrabatt.Checked)
			{
				if (rb_Rabatt_NET.Checked)
				{
					GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_TWO, 0L, (int)enum_Konverter_TeilRabatt.Netto);
				}
				if (rb_Rabatt_FIX.Checked)
				{
					GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_TWO, 0L, (int)enum_Konverter_TeilRabatt.Fix);
				}
				if (rb_Rabatt_VAR.Checked)
				{
					GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_TWO, 0L, (int)enum_Konverter_TeilRabatt.Variable);
				}
			}
			else
			{
				GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_TWO, 0L, (int)enum_Konverter_TeilRabatt.Aus);
			}
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeldKST_TWO, 0L, cbk_Kst.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld2_TWO, 0L, cbk_Stam2.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld5_TWO, 0L, cbk_Stam5.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld7_TWO, 0L, cbk_Stam7.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld8_TWO, 0L, cbk_Stam8.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld9_TWO, 0L, cbk_Stam9.Checked.ToString());
			GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld10_TWO, 0L, cbk_Stam10.Checked.ToString());
			// DialogResult is set before Close so that the caller sees Yes.
			DialogResult = DialogResult.Yes;
			Close();
		}

		private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void Konverter_TWO_Dialog_Load(object sender, EventArgs e)
		{
			// Must come before ladeEinstellungen, otherwise the stored enum value would have no
			// matching entry to select.
			cmb_Sammelrechnungen.DataSource = Enum.GetValues(typeof(enum_Konverter_Sammelrechnung));
			ladeEinstellungen();
		}

		private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
		{
		}

		private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Checking the box enables the modes and defaults to VAR. Unchecking only disables them
		/// and leaves their selection, which SpeicherEinstellungen then ignores by writing Aus.
		/// </summary>
		private void cbk_bTeilrabatt_CheckedChanged(object sender, EventArgs e)
		{
			if (cbk_bTeilrabatt.Checked)
			{
				rb_Rabatt_FIX.Enabled = true;
				rb_Rabatt_NET.Enabled = true;
				rb_Rabatt_VAR.Enabled = true;
				rb_Rabatt_VAR.Checked = true;
			}
			else
			{
				rb_Rabatt_FIX.Enabled = false;
				rb_Rabatt_NET.Enabled = false;
				rb_Rabatt_VAR.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// nud_AnzahlNachkommastellen and btn_Speichern belong to the base dialog. The radio
		/// buttons start disabled, which matches an unchecked partial-discount box. Each
		/// SetChildIndex call with index 0 moves a control to the front, so the last one moved ends
		/// up frontmost.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbk_Dublikat = new CheckBox();
			this.cmb_Sammelrechnungen = new ComboBox();
			this.lbl_Sammelrechnungen = new Label();
			this.cbk_Kst = new CheckBox();
			this.cbk_Stam2 = new CheckBox();
			this.cbk_Stam5 = new CheckBox();
			this.grp_StammdatenAusDemEdifactEinlesen = new GroupBox();
			this.cbk_Stam10 = new CheckBox();
			this.cbk_Stam9 = new CheckBox();
			this.cbk_Stam8 = new CheckBox();
			this.cbk_Stam7 = new CheckBox();
			this.cbk_NachDatum = new CheckBox();
			this.grp_Rabatte_nach = new GroupBox();
			this.rb_Rabatt_FIX = new RadioButton();
			this.rb_Rabatt_VAR = new RadioButton();
			this.rb_Rabatt_NET = new RadioButton();
			this.cbk_bTeilrabatt = new CheckBox();
			((ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
			this.grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
			this.grp_Rabatte_nach.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbk_Dublikat
			// 
			this.cbk_Dublikat.AutoSize = true;
			this.cbk_Dublikat.Location = new Point(12, 222);
			this.cbk_Dublikat.Name = "cbk_Dublikat";
			this.cbk_Dublikat.Size = new Size(129, 17);
			this.cbk_Dublikat.TabIndex = 3;
			this.cbk_Dublikat.Text = "LT_Duplikat_einlesen";
			this.cbk_Dublikat.UseVisualStyleBackColor = true;
			// 
			// cmb_Sammelrechnungen
			// 
			this.cmb_Sammelrechnungen.FormattingEnabled = true;
			this.cmb_Sammelrechnungen.Location = new Point(272, 244);
			this.cmb_Sammelrechnungen.Name = "cmb_Sammelrechnungen";
			this.cmb_Sammelrechnungen.Size = new Size(174, 21);
			this.cmb_Sammelrechnungen.TabIndex = 4;
			this.cmb_Sammelrechnungen.SelectedIndexChanged += new EventHandler(this.cmb_Sammelrechnungen_SelectedIndexChanged);
			// 
			// lbl_Sammelrechnungen
			// 
			this.lbl_Sammelrechnungen.AutoSize = true;
			this.lbl_Sammelrechnungen.Location = new Point(12, 247);
			this.lbl_Sammelrechnungen.Name = "lbl_Sammelrechnungen";
			this.lbl_Sammelrechnungen.Size = new Size(156, 13);
			this.lbl_Sammelrechnungen.TabIndex = 5;
			this.lbl_Sammelrechnungen.Text = "LT_Sammelrechnungsübersicht";
			// 
			// cbk_Kst
			// 
			this.cbk_Kst.AutoSize = true;
			this.cbk_Kst.Location = new Point(6, 19);
			this.cbk_Kst.Name = "cbk_Kst";
			this.cbk_Kst.Size = new Size(66, 17);
			this.cbk_Kst.TabIndex = 7;
			this.cbk_Kst.Text = "LTF_Kst";
			this.cbk_Kst.UseVisualStyleBackColor = true;
			// 
			// cbk_Stam2
			// 
			this.cbk_Stam2.AutoSize = true;
			this.cbk_Stam2.Location = new Point(6, 42);
			this.cbk_Stam2.Name = "cbk_Stam2";
			this.cbk_Stam2.Size = new Size(81, 17);
			this.cbk_Stam2.TabIndex = 8;
			this.cbk_Stam2.Text = "LTF_Stam2";
			this.cbk_Stam2.UseVisualStyleBackColor = true;
			this.cbk_Stam2.CheckedChanged += new EventHandler(this.cbk_Stam2_CheckedChanged);
			// 
			// cbk_Stam5
			// 
			this.cbk_Stam5.AutoSize = true;
			this.cbk_Stam5.Location = new Point(6, 65);
			this.cbk_Stam5.Name = "cbk_Stam5";
			this.cbk_Stam5.Size = new Size(81, 17);
			this.cbk_Stam5.TabIndex = 9;
			this.cbk_Stam5.Text = "LTF_Stam5";
			this.cbk_Stam5.UseVisualStyleBackColor = true;
			this.cbk_Stam5.CheckedChanged += new EventHandler(this.cbk_Stam5_CheckedChanged);
			// 
			// grp_StammdatenAusDemEdifactEinlesen
			// 
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam10);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam9);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam8);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam7);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam5);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam2);
			this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Kst);
			this.grp_StammdatenAusDemEdifactEinlesen.Location = new Point(15, 388);
			this.grp_StammdatenAusDemEdifactEinlesen.Name = "grp_StammdatenAusDemEdifactEinlesen";
			this.grp_StammdatenAusDemEdifactEinlesen.Size = new Size(440, 174);
			this.grp_StammdatenAusDemEdifactEinlesen.TabIndex = 10;
			this.grp_StammdatenAusDemEdifactEinlesen.TabStop = false;
			this.grp_StammdatenAusDemEdifactEinlesen.Text = "LT_Stammdaten_aus_dem_Edifact_einlesen";
			// 
			// cbk_Stam10
			// 
			this.cbk_Stam10.AutoSize = true;
			this.cbk_Stam10.Location = new Point(6, 157);
			this.cbk_Stam10.Name = "cbk_Stam10";
			this.cbk_Stam10.Size = new Size(87, 17);
			this.cbk_Stam10.TabIndex = 13;
			this.cbk_Stam10.Text = "LTF_Stam10";
			this.cbk_Stam10.UseVisualStyleBackColor = true;
			// 
			// cbk_Stam9
			// 
			this.cbk_Stam9.AutoSize = true;
			this.cbk_Stam9.Location = new Point(6, 133);
			this.cbk_Stam9.Name = "cbk_Stam9";
			this.cbk_Stam9.Size = new Size(81, 17);
			this.cbk_Stam9.TabIndex = 12;
			this.cbk_Stam9.Text = "LTF_Stam9";
			this.cbk_Stam9.UseVisualStyleBackColor = true;
			// 
			// cbk_Stam8
			// 
			this.cbk_Stam8.AutoSize = true;
			this.cbk_Stam8.Location = new Point(6, 111);
			this.cbk_Stam8.Name = "cbk_Stam8";
			this.cbk_Stam8.Size = new Size(81, 17);
			this.cbk_Stam8.TabIndex = 11;
			this.cbk_Stam8.Text = "LTF_Stam8";
			this.cbk_Stam8.UseVisualStyleBackColor = true;
			// 
			// cbk_Stam7
			// 
			this.cbk_Stam7.AutoSize = true;
			this.cbk_Stam7.Location = new Point(6, 88);
			this.cbk_Stam7.Name = "cbk_Stam7";
			this.cbk_Stam7.Size = new Size(81, 17);
			this.cbk_Stam7.TabIndex = 10;
			this.cbk_Stam7.Text = "LTF_Stam7";
			this.cbk_Stam7.UseVisualStyleBackColor = true;
			// 
			// cbk_NachDatum
			// 
			this.cbk_NachDatum.AutoSize = true;
			this.cbk_NachDatum.Location = new Point(12, 199);
			this.cbk_NachDatum.Name = "cbk_NachDatum";
			this.cbk_NachDatum.Size = new Size(306, 17);
			this.cbk_NachDatum.TabIndex = 12;
			this.cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
			this.cbk_NachDatum.UseVisualStyleBackColor = true;
			// 
			// grp_Rabatte_nach
			// 
			this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_FIX);
			this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_VAR);
			this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_NET);
			this.grp_Rabatte_nach.Location = new Point(18, 296);
			this.grp_Rabatte_nach.Name = "grp_Rabatte_nach";
			this.grp_Rabatte_nach.Size = new Size(434, 47);
			this.grp_Rabatte_nach.TabIndex = 14;
			this.grp_Rabatte_nach.TabStop = false;
			this.grp_Rabatte_nach.Text = "LT_Anhand:";
			// 
			// rb_Rabatt_FIX
			// 
			this.rb_Rabatt_FIX.AutoSize = true;
			this.rb_Rabatt_FIX.Enabled = false;
			this.rb_Rabatt_FIX.Location = new Point(326, 20);
			this.rb_Rabatt_FIX.Name = "rb_Rabatt_FIX";
			this.rb_Rabatt_FIX.Size = new Size(102, 17);
			this.rb_Rabatt_FIX.TabIndex = 2;
			this.rb_Rabatt_FIX.TabStop = true;
			this.rb_Rabatt_FIX.Text = "LT_Fixgebühren";
			this.rb_Rabatt_FIX.UseVisualStyleBackColor = true;
			// 
			// rb_Rabatt_VAR
			// 
			this.rb_Rabatt_VAR.AutoSize = true;
			this.rb_Rabatt_VAR.Enabled = false;
			this.rb_Rabatt_VAR.Location = new Point(154, 20);
			this.rb_Rabatt_VAR.Name = "rb_Rabatt_VAR";
			this.rb_Rabatt_VAR.Size = new Size(135, 17);
			this.rb_Rabatt_VAR.TabIndex = 1;
			this.rb_Rabatt_VAR.TabStop = true;
			this.rb_Rabatt_VAR.Text = "LT_Variable_Gebühren";
			this.rb_Rabatt_VAR.UseVisualStyleBackColor = true;
			// 
			// rb_Rabatt_NET
			// 
			this.rb_Rabatt_NET.AutoSize = true;
			this.rb_Rabatt_NET.Enabled = false;
			this.rb_Rabatt_NET.Location = new Point(7, 20);
			this.rb_Rabatt_NET.Name = "rb_Rabatt_NET";
			this.rb_Rabatt_NET.Size = new Size(100, 17);
			this.rb_Rabatt_NET.TabIndex = 0;
			this.rb_Rabatt_NET.TabStop = true;
			this.rb_Rabatt_NET.Text = "LT_Nettobetrag";
			this.rb_Rabatt_NET.UseVisualStyleBackColor = true;
			// 
			// cbk_bTeilrabatt
			// 
			this.cbk_bTeilrabatt.AutoSize = true;
			this.cbk_bTeilrabatt.Location = new Point(12, 272);
			this.cbk_bTeilrabatt.Name = "cbk_bTeilrabatt";
			this.cbk_bTeilrabatt.Size = new Size(236, 17);
			this.cbk_bTeilrabatt.TabIndex = 13;
			this.cbk_bTeilrabatt.Text = "LT_Aufteilung_der_Rabatte_auf_Belegsatze";
			this.cbk_bTeilrabatt.UseVisualStyleBackColor = true;
			this.cbk_bTeilrabatt.CheckedChanged += new EventHandler(this.cbk_bTeilrabatt_CheckedChanged);
			// 
			// Konverter_TWO_Dialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(464, 607);
			this.Controls.Add(this.grp_Rabatte_nach);
			this.Controls.Add(this.cbk_bTeilrabatt);
			this.Controls.Add(this.cbk_NachDatum);
			this.Controls.Add(this.grp_StammdatenAusDemEdifactEinlesen);
			this.Controls.Add(this.lbl_Sammelrechnungen);
			this.Controls.Add(this.cmb_Sammelrechnungen);
			this.Controls.Add(this.cbk_Dublikat);
			this.Name = "Konverter_TWO_Dialog";
			this.Text = "Konverter_TWO_Dialog";
			this.Load += new EventHandler(this.Konverter_TWO_Dialog_Load);
			this.Shown += new EventHandler(this.Konverter_TWO_Dialog_Shown);
			this.Controls.SetChildIndex(this.btn_Speichern, 0);
			this.Controls.SetChildIndex(this.cbk_Dublikat, 0);
			this.Controls.SetChildIndex(this.cmb_Sammelrechnungen, 0);
			this.Controls.SetChildIndex(this.lbl_Sammelrechnungen, 0);
			this.Controls.SetChildIndex(this.grp_StammdatenAusDemEdifactEinlesen, 0);
			this.Controls.SetChildIndex(this.cbk_NachDatum, 0);
			this.Controls.SetChildIndex(this.cbk_bTeilrabatt, 0);
			this.Controls.SetChildIndex(this.grp_Rabatte_nach, 0);
			((ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
			this.grp_StammdatenAusDemEdifactEinlesen.ResumeLayout(false);
			this.grp_StammdatenAusDemEdifactEinlesen.PerformLayout();
			this.grp_Rabatte_nach.ResumeLayout(false);
			this.grp_Rabatte_nach.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
