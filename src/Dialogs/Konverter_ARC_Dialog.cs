/*
 * Lets the user edit the ARC import settings held in GL_Config and save them back. When the form
 * loads, the Sammelrechnung combo box is filled with every enum_Konverter_Sammelrechnung value,
 * and then ladeEinstellungen copies the stored values (all at index 0) into the controls.
 * SpeicherEinstellungen writes the controls back, sets DialogResult to Yes and closes the form.
 * The partial-discount setting is stored as one int, built from the checkbox and the three radio
 * buttons; cbk_bTeilrabatt_CheckedChanged keeps the radios enabled only while the checkbox is
 * ticked.
 */
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Brivevik.TELIS.Dialogs
{


    /// <summary>
    /// Klasse zu Eigenschaften von Einlesarten
    /// </summary>
    public class Konverter_ARC_Dialog : Konverter_Dialog
    {
        #region Variable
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
        private CheckBox cbk_bTeilrabatt;

        private System.ComponentModel.IContainer components = null;

        #endregion
        #region Konstruktoren
        /// <summary>
        /// Initaliesiere checks GL_Config for null, so this constructor works without a
        /// configuration.
        /// </summary>
        public Konverter_ARC_Dialog()
        {
            Initaliesiere();
        }

        /// <summary>
        /// The base always receives the fixed module name "ARC", whatever _str_Modul holds.
        /// </summary>
        public Konverter_ARC_Dialog(String _strPfad_ELFE, String _strPfad_EDIS, String _strPfad_LOGS, String _str_Modul, GL_Config _GL_Config) : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "ARC", _GL_Config)
        {
            Initaliesiere();

        }

        #endregion
        /// <summary>
        /// Builds the controls first, because translator.GetObjectString works on the finished
        /// form. The field names from GetComand are added to the dictionary only when a
        /// configuration exists. The title is set last.
        /// </summary>
        protected void Initaliesiere()
        {
            InitializeComponent();
            if (GL_Config != null)
                new translatorData().AddFeldNamentoDIC(GL_Config.GetComand());
            translator.GetObjectString(this);
            setTitelText(str_Modul);
        }

        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();

            // The stored int is cast to the enum, so that it can match one of the enum items bound
            // in Konverter_ARC_Dialog_Load.
            cmb_Sammelrechnungen.SelectedItem = (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_ARC, 0);
            cbk_Dublikat.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_ARC_Einlesen, 0);
            cbk_NachDatum.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bRzD_ARC, 0);

            // Setting cbk_bTeilrabatt.Checked to true raises cbk_bTeilrabatt_CheckedChanged, which
            // enables the radios and checks Netto. Each case sets its radios afterwards, so for a
            // stored Fix value FIX ends up checked, not NET. The default case covers Aus and any
            // unknown value: it clears the checkbox, and the handler then disables the radios.
            switch ((enum_Konverter_TeilRabatt)GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_ARC, 0))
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

                default:
                    cbk_bTeilrabatt.Checked = false;
                    rb_Rabatt_NET.Checked = false;
                    rb_Rabatt_FIX.Checked = false;
                    rb_Rabatt_VAR.Checked = false;
                    break;
            }

            cbk_Kst.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_ARC, 0);
            cbk_Stam2.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_ARC, 0);
            cbk_Stam5.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_ARC, 0);

        }
        protected override void SpeicherEinstellungen()
        {
            // SelectedItem is a boxed enum value, so it is unboxed to
            // enum_Konverter_Sammelrechnung before the conversion to int.
            GL_Config.setVCWert(enum_GLConfig.iSRA_ARC, 0, (int)(enum_Konverter_Sammelrechnung)cmb_Sammelrechnungen.SelectedItem);
            GL_Config.setVCWert(enum_GLConfig.bDuplikat_ARC_Einlesen, 0, cbk_Dublikat.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bRzD_ARC, 0, cbk_NachDatum.Checked.ToString());

            // The three radios share grp_Rabatte_nach, so at most one of the following writes
            // applies. An unchecked box always stores Aus, whatever radio is still selected.
            if (cbk_bTeilrabatt.Checked)
            {
                if (rb_Rabatt_NET.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_ARC, 0, (int)enum_Konverter_TeilRabatt.Netto);
                }

                if (rb_Rabatt_FIX.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_ARC, 0, (int)enum_Konverter_TeilRabatt.Fix);
                }

                if (rb_Rabatt_VAR.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_ARC, 0, (int)enum_Konverter_TeilRabatt.Variable);
                }
            }
            else
            {
                GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_ARC, 0, (int)enum_Konverter_TeilRabatt.Aus);
            }

            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeldKST_ARC, 0, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld2_ARC, 0, cbk_Stam2.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld5_ARC, 0, cbk_Stam5.Checked.ToString());

            // Yes tells the caller that the settings were written.
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void cmb_Sammelrechnungen_SelectedIndexChanged(Object sender, EventArgs e)
        {

        }
        private void Konverter_ARC_Dialog_Load(object sender, EventArgs e)
        {
            // The DataSource must be set before ladeEinstellungen; otherwise assigning
            // SelectedItem finds no matching item.
            cmb_Sammelrechnungen.DataSource = Enum.GetValues(typeof(GL.enum_Konverter_Sammelrechnung));
            ladeEinstellungen();
        }

        private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Ticking the box enables the radios and preselects Netto. Clearing it only disables them
        /// and leaves their checked state, which SpeicherEinstellungen then ignores.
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
        /// <summary>
        /// Disposes the designer component container before the base class releases the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            cbk_Dublikat = new CheckBox();
            cmb_Sammelrechnungen = new ComboBox();
            lbl_Sammelrechnungen = new Label();
            cbk_Kst = new CheckBox();
            cbk_Stam2 = new CheckBox();
            cbk_Stam5 = new CheckBox();
            grp_StammdatenAusDemEdifactEinlesen = new GroupBox();
            cbk_NachDatum = new CheckBox();
            grp_Rabatte_nach = new GroupBox();
            rb_Rabatt_FIX = new RadioButton();
            rb_Rabatt_VAR = new RadioButton();
            rb_Rabatt_NET = new RadioButton();
            cbk_bTeilrabatt = new CheckBox();
            ((ISupportInitialize)nud_AnzahlNachkommastellen).BeginInit();
            grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
            grp_Rabatte_nach.SuspendLayout();
            SuspendLayout();
            // 
            // cbk_Dublikat
            // 
            cbk_Dublikat.AutoSize = true;
            cbk_Dublikat.Location = new System.Drawing.Point(12, 200);
            cbk_Dublikat.Name = "cbk_Dublikat";
            cbk_Dublikat.Size = new System.Drawing.Size(129, 17);
            cbk_Dublikat.TabIndex = 3;
            cbk_Dublikat.Text = "LT_Duplikat_einlesen";
            cbk_Dublikat.UseVisualStyleBackColor = true;
            // 
            // cmb_Sammelrechnungen
            // 
            cmb_Sammelrechnungen.FormattingEnabled = true;
            cmb_Sammelrechnungen.Location = new System.Drawing.Point(272, 244);
            cmb_Sammelrechnungen.Name = "cmb_Sammelrechnungen";
            cmb_Sammelrechnungen.Size = new System.Drawing.Size(174, 21);
            cmb_Sammelrechnungen.TabIndex = 4;
            cmb_Sammelrechnungen.SelectedIndexChanged += new System.EventHandler(cmb_Sammelrechnungen_SelectedIndexChanged);
            // 
            // lbl_Sammelrechnungen
            // 
            lbl_Sammelrechnungen.AutoSize = true;
            lbl_Sammelrechnungen.Location = new System.Drawing.Point(12, 247);
            lbl_Sammelrechnungen.Name = "lbl_Sammelrechnungen";
            lbl_Sammelrechnungen.Size = new System.Drawing.Size(156, 13);
            lbl_Sammelrechnungen.TabIndex = 5;
            lbl_Sammelrechnungen.Text = "LT_Sammelrechnungsübersicht";
            // 
            // cbk_Kst
            // 
            cbk_Kst.AutoSize = true;
            cbk_Kst.Location = new System.Drawing.Point(6, 19);
            cbk_Kst.Name = "cbk_Kst";
            cbk_Kst.Size = new System.Drawing.Size(66, 17);
            cbk_Kst.TabIndex = 7;
            cbk_Kst.Text = "LTF_Kst";
            cbk_Kst.UseVisualStyleBackColor = true;
            // 
            // cbk_Stam2
            // 
            cbk_Stam2.AutoSize = true;
            cbk_Stam2.Location = new System.Drawing.Point(6, 42);
            cbk_Stam2.Name = "cbk_Stam2";
            cbk_Stam2.Size = new System.Drawing.Size(81, 17);
            cbk_Stam2.TabIndex = 8;
            cbk_Stam2.Text = "LTF_Stam2";
            cbk_Stam2.UseVisualStyleBackColor = true;
            cbk_Stam2.CheckedChanged += new System.EventHandler(cbk_Stam2_CheckedChanged);
            // 
            // cbk_Stam5
            // 
            cbk_Stam5.AutoSize = true;
            cbk_Stam5.Location = new System.Drawing.Point(6, 65);
            cbk_Stam5.Name = "cbk_Stam5";
            cbk_Stam5.Size = new System.Drawing.Size(81, 17);
            cbk_Stam5.TabIndex = 9;
            cbk_Stam5.Text = "LTF_Stam5";
            cbk_Stam5.UseVisualStyleBackColor = true;
            cbk_Stam5.CheckedChanged += new System.EventHandler(cbk_Stam5_CheckedChanged);
            // 
            // grp_StammdatenAusDemEdifactEinlesen
            // 
            grp_StammdatenAusDemEdifactEinlesen.Controls.Add(cbk_Stam5);
            grp_StammdatenAusDemEdifactEinlesen.Controls.Add(cbk_Stam2);
            grp_StammdatenAusDemEdifactEinlesen.Controls.Add(cbk_Kst);
            grp_StammdatenAusDemEdifactEinlesen.Location = new System.Drawing.Point(12, 373);
            grp_StammdatenAusDemEdifactEinlesen.Name = "grp_StammdatenAusDemEdifactEinlesen";
            grp_StammdatenAusDemEdifactEinlesen.Size = new System.Drawing.Size(440, 188);
            grp_StammdatenAusDemEdifactEinlesen.TabIndex = 10;
            grp_StammdatenAusDemEdifactEinlesen.TabStop = false;
            grp_StammdatenAusDemEdifactEinlesen.Text = "LT_Stammdaten_aus_dem_Edifact_einlesen";
            // 
            // cbk_NachDatum
            // 
            cbk_NachDatum.AutoSize = true;
            cbk_NachDatum.Location = new System.Drawing.Point(12, 177);
            cbk_NachDatum.Name = "cbk_NachDatum";
            cbk_NachDatum.Size = new System.Drawing.Size(306, 17);
            cbk_NachDatum.TabIndex = 11;
            cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
            cbk_NachDatum.UseVisualStyleBackColor = true;
            // 
            // grp_Rabatte_nach
            // 
            grp_Rabatte_nach.Controls.Add(rb_Rabatt_FIX);
            grp_Rabatte_nach.Controls.Add(rb_Rabatt_VAR);
            grp_Rabatte_nach.Controls.Add(rb_Rabatt_NET);
            grp_Rabatte_nach.Location = new System.Drawing.Point(18, 320);
            grp_Rabatte_nach.Name = "grp_Rabatte_nach";
            grp_Rabatte_nach.Size = new System.Drawing.Size(434, 47);
            grp_Rabatte_nach.TabIndex = 16;
            grp_Rabatte_nach.TabStop = false;
            grp_Rabatte_nach.Text = "LT_Anhand:";
            // 
            // rb_Rabatt_FIX
            // 
            rb_Rabatt_FIX.AutoSize = true;
            rb_Rabatt_FIX.Enabled = false;
            rb_Rabatt_FIX.Location = new System.Drawing.Point(326, 20);
            rb_Rabatt_FIX.Name = "rb_Rabatt_FIX";
            rb_Rabatt_FIX.Size = new System.Drawing.Size(102, 17);
            rb_Rabatt_FIX.TabIndex = 2;
            rb_Rabatt_FIX.TabStop = true;
            rb_Rabatt_FIX.Text = "LT_Fixgebühren";
            rb_Rabatt_FIX.UseVisualStyleBackColor = true;
            // 
            // rb_Rabatt_VAR
            // 
            rb_Rabatt_VAR.AutoSize = true;
            rb_Rabatt_VAR.Enabled = false;
            rb_Rabatt_VAR.Location = new System.Drawing.Point(154, 20);
            rb_Rabatt_VAR.Name = "rb_Rabatt_VAR";
            rb_Rabatt_VAR.Size = new System.Drawing.Size(135, 17);
            rb_Rabatt_VAR.TabIndex = 1;
            rb_Rabatt_VAR.TabStop = true;
            rb_Rabatt_VAR.Text = "LT_Variable_Gebühren";
            rb_Rabatt_VAR.UseVisualStyleBackColor = true;
            // 
            // rb_Rabatt_NET
            // 
            rb_Rabatt_NET.AutoSize = true;
            rb_Rabatt_NET.Enabled = false;
            rb_Rabatt_NET.Location = new System.Drawing.Point(7, 20);
            rb_Rabatt_NET.Name = "rb_Rabatt_NET";
            rb_Rabatt_NET.Size = new System.Drawing.Size(100, 17);
            rb_Rabatt_NET.TabIndex = 0;
            rb_Rabatt_NET.TabStop = true;
            rb_Rabatt_NET.Text = "LT_Nettobetrag";
            rb_Rabatt_NET.UseVisualStyleBackColor = true;
            // 
            // cbk_bTeilrabatt
            // 
            cbk_bTeilrabatt.AutoSize = true;
            cbk_bTeilrabatt.Location = new System.Drawing.Point(12, 296);
            cbk_bTeilrabatt.Name = "cbk_bTeilrabatt";
            cbk_bTeilrabatt.Size = new System.Drawing.Size(270, 17);
            cbk_bTeilrabatt.TabIndex = 15;
            cbk_bTeilrabatt.Text = "LT_Aufteilung_der_Rabatte_auf_Belegsatze_(ARC)";
            cbk_bTeilrabatt.UseVisualStyleBackColor = true;
            cbk_bTeilrabatt.CheckedChanged += new System.EventHandler(cbk_bTeilrabatt_CheckedChanged);
            // 
            // Konverter_ARC_Dialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(464, 602);
            Controls.Add(grp_Rabatte_nach);
            Controls.Add(cbk_bTeilrabatt);
            Controls.Add(cbk_NachDatum);
            Controls.Add(grp_StammdatenAusDemEdifactEinlesen);
            Controls.Add(lbl_Sammelrechnungen);
            Controls.Add(cmb_Sammelrechnungen);
            Controls.Add(cbk_Dublikat);
            Name = "Konverter_ARC_Dialog";
            Text = "Konverter_ARC_Dialog";
            Load += new System.EventHandler(Konverter_ARC_Dialog_Load);
            Controls.SetChildIndex(btn_Speichern, 0);
            Controls.SetChildIndex(cbk_Dublikat, 0);
            Controls.SetChildIndex(cmb_Sammelrechnungen, 0);
            Controls.SetChildIndex(lbl_Sammelrechnungen, 0);
            Controls.SetChildIndex(grp_StammdatenAusDemEdifactEinlesen, 0);
            Controls.SetChildIndex(cbk_NachDatum, 0);
            Controls.SetChildIndex(cbk_bTeilrabatt, 0);
            Controls.SetChildIndex(grp_Rabatte_nach, 0);
            ((ISupportInitialize)nud_AnzahlNachkommastellen).EndInit();
            grp_StammdatenAusDemEdifactEinlesen.ResumeLayout(false);
            grp_StammdatenAusDemEdifactEinlesen.PerformLayout();
            grp_Rabatte_nach.ResumeLayout(false);
            grp_Rabatte_nach.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
