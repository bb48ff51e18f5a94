/*
 * Settings form for one converter module that shows its options stored in GL_Config under the _MDV
 * keys and writes them back. The Load handler binds the Sammelrechnungen combo to the enum values,
 * then ladeEinstellungen copies each stored value into a control. SpeicherEinstellungen, an
 * override of the base dialog, writes every control back, sets DialogResult to Yes and closes the
 * form. The Teilrabatt checkbox and its three radio buttons are kept in step by
 * cbk_bTeilrabatt_CheckedChanged, which enables the radios and preselects Netto.
 */
using System;
using System.Windows.Forms;

using Brivevik.TELIS.Konverter.Settings;
using Brivevik.TELIS.GL;
namespace Brivevik.TELIS.Dialogs
{
    public class Konverter_RUEB_VODAFONE_Dialog : Konverter_Dialog
    {

        #region Variablen
        CheckBox cbk_Dublikat;
        ComboBox cmb_Sammelrechnungen;
        Label lbl_Sammelrechnungen;
        CheckBox cbk_Kst;
        CheckBox cbk_StamG;
        CheckBox cbk_Stam5;
        GroupBox grp_StammdatenAusDemEdifactEinlesen;
        CheckBox cbk_NachDatum;
        /// <summary>
        /// Holds the three discount radio buttons, so they act as one exclusive group; all three
        /// start disabled and are enabled only while cbk_bTeilrabatt is checked.
        /// </summary>
        GroupBox grp_Rabatte_nach;
        RadioButton rb_Rabatt_FIX;
        RadioButton rb_Rabatt_VAR;
        RadioButton rb_Rabatt_NET;
        /// <summary>
        /// Master switch for iTeilrabatt_MDV: when it is unchecked, Aus is saved whichever radio is
        /// selected.
        /// </summary>
        CheckBox cbk_bTeilrabatt;
        CheckBox cbk_KstG;
        private System.ComponentModel.IContainer components = null;
        #endregion
        public Konverter_RUEB_VODAFONE_Dialog()
        {
            Initaliesiere();
        }
        public Konverter_RUEB_VODAFONE_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "MDV", _GL_Config)
        {
            Initaliesiere();
        }
        protected void Initaliesiere()
        {
            // The controls must exist before the translator and the title text are applied to the
            // form, so this call comes first.
            InitializeComponent();
            translatorData tld = new translatorData();
            if (GL_Config != null)
                tld.AddFeldNamentoDIC(GL_Config.GetComand());
            translator.GetObjectString(this);
            setTitelText(str_Modul);
        }
        #region Allgemeine Methoden
        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();
            // SelectedItem can only match an entry because the Load handler has already bound the
            // combo to the enum values.
            cmb_Sammelrechnungen.SelectedItem = (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MDV, 0L); //Sammelrechnungen
            cbk_Dublikat.Checked = (bool)(GL_Config.getVCWert(enum_GLConfig.bDuplikat_MDV_Einlesen, 0L));
            cbk_NachDatum.Checked = (bool)(GL_Config.getVCWert(enum_GLConfig.bRzD_MDV, 0L));
            // Maps the stored mode to the checkbox plus at most one radio; Aus and any unknown
            // number fall to default and clear everything. Checking cbk_bTeilrabatt fires its
            // CheckedChanged handler when the state changes, which enables the radios and checks
            // Netto. The radio assignments that follow then override that default, so a stored Fix
            // ends with only rb_Rabatt_FIX checked.
            switch ((enum_Konverter_TeilRabatt)(GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_MDV, 0L)))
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
            //Stammdaten
            cbk_Kst.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_MDV, 0L);
            // The pairs cross: cbk_KstG is bound to Stammfeld3 and cbk_StamG to Stammfeld2, so
            // SpeicherEinstellungen must keep exactly the same pairs.
            cbk_KstG.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld3_MDV, 0L);
            cbk_StamG.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_MDV, 0L);
            cbk_Stam5.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_MDV, 0L);

        }

        protected override void SpeicherEinstellungen()
        {

            // The selected item is cast through the enum to int, so the enum's number is stored;
            // SelectedItem must not be null here, or the unboxing cast fails.
            GL_Config.setVCWert(enum_GLConfig.iSRA_MDV, 0L, (int)(enum_Konverter_Sammelrechnung)cmb_Sammelrechnungen.SelectedItem);
            // Booleans are stored as the text of Checked, "True" or "False".
            GL_Config.setVCWert(enum_GLConfig.bDuplikat_MDV_Einlesen, 0L, cbk_Dublikat.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bRzD_MDV, 0L, cbk_NachDatum.Checked.ToString());
            // If the box is checked but no radio is selected, nothing is written for
            // iTeilrabatt_MDV and the earlier value remains. The radios share one group box, so at
            // most one of the three ifs writes.
            if (cbk_bTeilrabatt.Checked )
            {
                if (rb_Rabatt_NET.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MDV, 0L, (int)enum_Konverter_TeilRabatt.Netto);
                }
                if (rb_Rabatt_FIX.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MDV, 0L, (int)enum_Konverter_TeilRabatt.Fix);

                } if (rb_Rabatt_VAR.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MDV, 0L, (int)enum_Konverter_TeilRabatt.Variable);
                }
            }
            else
            {
                // Aus is stored even if a radio is still checked, because disabling the radios
                // does not clear them.
                GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MDV, 0L, (int)enum_Konverter_TeilRabatt.Aus);
            }
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeldKST_MDV, 0L, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld3_MDV, 0L, cbk_KstG.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld2_MDV, 0L, cbk_StamG.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld5_MDV, 0L, cbk_Stam5.Checked.ToString());

            // Yes signals the caller that the settings were written before the form closes.
            DialogResult = DialogResult.Yes;
            Close();
        }


        #endregion
        #region EventHandler
        private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Konverter_RUEB_VODAFONE_Dialog_Load(object sender, EventArgs e)
        {
            // The data source must be set before ladeEinstellungen runs; otherwise the
            // SelectedItem assignment there has no list to match against.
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
        /// Unchecking only disables the radios and keeps their checked state. Checking enables them
        /// again and resets the choice to Netto, so toggling the box replaces an earlier Fix or
        /// Variable choice with Netto.
        /// </summary>
        private void cbk_bTeilrabatt_CheckedChanged(object sender, EventArgs e)
        {
            if (cbk_bTeilrabatt.Checked)
            {
                rb_Rabatt_FIX.Enabled = true;
                rb_Rabatt_NET.Enabled = true;
                rb_Rabatt_VAR.Enabled = true;
                rb_Rabatt_NET.Checked = true;
            }
            else
            {
                rb_Rabatt_FIX.Enabled = false;
                rb_Rabatt_NET.Enabled = false;
                rb_Rabatt_VAR.Enabled = false;
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbk_Dublikat = new System.Windows.Forms.CheckBox();
            this.cmb_Sammelrechnungen = new System.Windows.Forms.ComboBox();
            this.lbl_Sammelrechnungen = new System.Windows.Forms.Label();
            this.cbk_Kst = new System.Windows.Forms.CheckBox();
            this.cbk_StamG = new System.Windows.Forms.CheckBox();
            this.cbk_Stam5 = new System.Windows.Forms.CheckBox();
            this.grp_StammdatenAusDemEdifactEinlesen = new System.Windows.Forms.GroupBox();
            this.cbk_KstG = new System.Windows.Forms.CheckBox();
            this.cbk_NachDatum = new System.Windows.Forms.CheckBox();
            this.grp_Rabatte_nach = new System.Windows.Forms.GroupBox();
            this.rb_Rabatt_FIX = new System.Windows.Forms.RadioButton();
            this.rb_Rabatt_VAR = new System.Windows.Forms.RadioButton();
            this.rb_Rabatt_NET = new System.Windows.Forms.RadioButton();
            this.cbk_bTeilrabatt = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
            this.grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
            this.grp_Rabatte_nach.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbk_Dublikat
            // 
            this.cbk_Dublikat.AutoSize = true;
            this.cbk_Dublikat.Location = new System.Drawing.Point(12, 200);
            this.cbk_Dublikat.Name = "cbk_Dublikat";
            this.cbk_Dublikat.Size = new System.Drawing.Size(129, 17);
            this.cbk_Dublikat.TabIndex = 3;
            this.cbk_Dublikat.Text = "LT_Duplikat_einlesen";
            this.cbk_Dublikat.UseVisualStyleBackColor = true;
            // 
            // cmb_Sammelrechnungen
            // 
            this.cmb_Sammelrechnungen.FormattingEnabled = true;
            this.cmb_Sammelrechnungen.Location = new System.Drawing.Point(272, 244);
            this.cmb_Sammelrechnungen.Name = "cmb_Sammelrechnungen";
            this.cmb_Sammelrechnungen.Size = new System.Drawing.Size(174, 21);
            this.cmb_Sammelrechnungen.TabIndex = 4;
            this.cmb_Sammelrechnungen.SelectedIndexChanged += new System.EventHandler(this.cmb_Sammelrechnungen_SelectedIndexChanged);
            // 
            // lbl_Sammelrechnungen
            // 
            this.lbl_Sammelrechnungen.AutoSize = true;
            this.lbl_Sammelrechnungen.Location = new System.Drawing.Point(12, 247);
            this.lbl_Sammelrechnungen.Name = "lbl_Sammelrechnungen";
            this.lbl_Sammelrechnungen.Size = new System.Drawing.Size(156, 13);
            this.lbl_Sammelrechnungen.TabIndex = 5;
            this.lbl_Sammelrechnungen.Text = "LT_Sammelrechnungsübersicht";
            // 
            // cbk_Kst
            // 
            this.cbk_Kst.AutoSize = true;
            this.cbk_Kst.Location = new System.Drawing.Point(6, 19);
            this.cbk_Kst.Name = "cbk_Kst";
            this.cbk_Kst.Size = new System.Drawing.Size(66, 17);
            this.cbk_Kst.TabIndex = 7;
            this.cbk_Kst.Text = "LTF_Kst";
            this.cbk_Kst.UseVisualStyleBackColor = true;
            // 
            // cbk_StamG
            // 
            this.cbk_StamG.Location = new System.Drawing.Point(6, 99);
            this.cbk_StamG.Name = "cbk_StamG";
            this.cbk_StamG.Size = new System.Drawing.Size(428, 35);
            this.cbk_StamG.TabIndex = 8;
            this.cbk_StamG.Text = "LTF_StamG";
            this.cbk_StamG.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbk_StamG.UseVisualStyleBackColor = true;
            this.cbk_StamG.CheckedChanged += new System.EventHandler(this.cbk_Stam2_CheckedChanged);
            // 
            // cbk_Stam5
            // 
            this.cbk_Stam5.AutoSize = true;
            this.cbk_Stam5.Location = new System.Drawing.Point(6, 76);
            this.cbk_Stam5.Name = "cbk_Stam5";
            this.cbk_Stam5.Size = new System.Drawing.Size(81, 17);
            this.cbk_Stam5.TabIndex = 9;
            this.cbk_Stam5.Text = "LTF_Stam5";
            this.cbk_Stam5.UseVisualStyleBackColor = true;
            this.cbk_Stam5.CheckedChanged += new System.EventHandler(this.cbk_Stam5_CheckedChanged);
            // 
            // grp_StammdatenAusDemEdifactEinlesen
            // 
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_KstG);
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam5);
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_StamG);
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Kst);
            this.grp_StammdatenAusDemEdifactEinlesen.Location = new System.Drawing.Point(12, 373);
            this.grp_StammdatenAusDemEdifactEinlesen.Name = "grp_StammdatenAusDemEdifactEinlesen";
            this.grp_StammdatenAusDemEdifactEinlesen.Size = new System.Drawing.Size(440, 188);
            this.grp_StammdatenAusDemEdifactEinlesen.TabIndex = 10;
            this.grp_StammdatenAusDemEdifactEinlesen.TabStop = false;
            this.grp_StammdatenAusDemEdifactEinlesen.Text = "LT_Stammdaten_aus_dem_Edifact_einlesen";
            // 
            // cbk_KstG
            // 
            this.cbk_KstG.Location = new System.Drawing.Point(6, 38);
            this.cbk_KstG.Name = "cbk_KstG";
            this.cbk_KstG.Size = new System.Drawing.Size(428, 32);
            this.cbk_KstG.TabIndex = 10;
            this.cbk_KstG.Text = "LTF_KstG";
            this.cbk_KstG.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbk_KstG.UseVisualStyleBackColor = true;
            // 
            // cbk_NachDatum
            // 
            this.cbk_NachDatum.AutoSize = true;
            this.cbk_NachDatum.Location = new System.Drawing.Point(12, 177);
            this.cbk_NachDatum.Name = "cbk_NachDatum";
            this.cbk_NachDatum.Size = new System.Drawing.Size(306, 17);
            this.cbk_NachDatum.TabIndex = 11;
            this.cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
            this.cbk_NachDatum.UseVisualStyleBackColor = true;
            // 
            // grp_Rabatte_nach
            // 
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_FIX);
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_VAR);
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_NET);
            this.grp_Rabatte_nach.Location = new System.Drawing.Point(18, 320);
            this.grp_Rabatte_nach.Name = "grp_Rabatte_nach";
            this.grp_Rabatte_nach.Size = new System.Drawing.Size(434, 47);
            this.grp_Rabatte_nach.TabIndex = 16;
            this.grp_Rabatte_nach.TabStop = false;
            this.grp_Rabatte_nach.Text = "LT_Anhand:";
            // 
            // rb_Rabatt_FIX
            // 
            this.rb_Rabatt_FIX.AutoSize = true;
            this.rb_Rabatt_FIX.Enabled = false;
            this.rb_Rabatt_FIX.Location = new System.Drawing.Point(326, 20);
            this.rb_Rabatt_FIX.Name = "rb_Rabatt_FIX";
            this.rb_Rabatt_FIX.Size = new System.Drawing.Size(102, 17);
            this.rb_Rabatt_FIX.TabIndex = 2;
            this.rb_Rabatt_FIX.TabStop = true;
            this.rb_Rabatt_FIX.Text = "LT_Fixgebühren";
            this.rb_Rabatt_FIX.UseVisualStyleBackColor = true;
            // 
            // rb_Rabatt_VAR
            // 
            this.rb_Rabatt_VAR.AutoSize = true;
            this.rb_Rabatt_VAR.Enabled = false;
            this.rb_Rabatt_VAR.Location = new System.Drawing.Point(154, 20);
            this.rb_Rabatt_VAR.Name = "rb_Rabatt_VAR";
            this.rb_Rabatt_VAR.Size = new System.Drawing.Size(135, 17);
            this.rb_Rabatt_VAR.TabIndex = 1;
            this.rb_Rabatt_VAR.TabStop = true;
            this.rb_Rabatt_VAR.Text = "LT_Variable_Gebühren";
            this.rb_Rabatt_VAR.UseVisualStyleBackColor = true;
            // 
            // rb_Rabatt_NET
            // 
            this.rb_Rabatt_NET.AutoSize = true;
            this.rb_Rabatt_NET.Enabled = false;
            this.rb_Rabatt_NET.Location = new System.Drawing.Point(7, 20);
            this.rb_Rabatt_NET.Name = "rb_Rabatt_NET";
            this.rb_Rabatt_NET.Size = new System.Drawing.Size(100, 17);
            this.rb_Rabatt_NET.TabIndex = 0;
            this.rb_Rabatt_NET.TabStop = true;
            this.rb_Rabatt_NET.Text = "LT_Nettobetrag";
            this.rb_Rabatt_NET.UseVisualStyleBackColor = true;
            // 
            // cbk_bTeilrabatt
            // 
            this.cbk_bTeilrabatt.AutoSize = true;
            this.cbk_bTeilrabatt.Location = new System.Drawing.Point(12, 296);
            this.cbk_bTeilrabatt.Name = "cbk_bTeilrabatt";
            this.cbk_bTeilrabatt.Size = new System.Drawing.Size(272, 17);
            this.cbk_bTeilrabatt.TabIndex = 15;
            this.cbk_bTeilrabatt.Text = "LT_Aufteilung_der_Rabatte_auf_Belegsatze_(MDV)";
            this.cbk_bTeilrabatt.UseVisualStyleBackColor = true;
            this.cbk_bTeilrabatt.CheckedChanged += new System.EventHandler(this.cbk_bTeilrabatt_CheckedChanged);
            // 
            // Konverter_RUEB_VODAFONE_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 602);
            this.Controls.Add(this.grp_Rabatte_nach);
            this.Controls.Add(this.cbk_bTeilrabatt);
            this.Controls.Add(this.cbk_NachDatum);
            this.Controls.Add(this.grp_StammdatenAusDemEdifactEinlesen);
            this.Controls.Add(this.lbl_Sammelrechnungen);
            this.Controls.Add(this.cmb_Sammelrechnungen);
            this.Controls.Add(this.cbk_Dublikat);
            this.Name = "Konverter_ELMI_VODAFONE_Dialog";
            this.Text = "Konverter_ELMI_Dialog";
            this.Load += new System.EventHandler(this.Konverter_RUEB_VODAFONE_Dialog_Load);
            this.Controls.SetChildIndex(this.btn_Speichern, 0);
            this.Controls.SetChildIndex(this.cbk_Dublikat, 0);
            this.Controls.SetChildIndex(this.cmb_Sammelrechnungen, 0);
            this.Controls.SetChildIndex(this.lbl_Sammelrechnungen, 0);
            this.Controls.SetChildIndex(this.grp_StammdatenAusDemEdifactEinlesen, 0);
            this.Controls.SetChildIndex(this.cbk_NachDatum, 0);
            this.Controls.SetChildIndex(this.cbk_bTeilrabatt, 0);
            this.Controls.SetChildIndex(this.grp_Rabatte_nach, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
            this.grp_StammdatenAusDemEdifactEinlesen.ResumeLayout(false);
            this.grp_StammdatenAusDemEdifactEinlesen.PerformLayout();
            this.grp_Rabatte_nach.ResumeLayout(false);
            this.grp_Rabatte_nach.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

}
