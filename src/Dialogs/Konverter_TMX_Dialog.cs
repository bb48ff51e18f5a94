/*
 * Two settings forms for converter modules, both built on Konverter_Dialog. Konverter_TMX_Dialog
 * always passes the base the module name "TMX". On Load it copies the flag
 * bAbrechnungszeitraum_TMX into cbk_NachDatum, and on saving it writes the flag back as text.
 * Konverter_EE_RTXT_CSV_Dialog passes on the caller's module name, adds only a hint label and
 * stores no settings of its own, so saving just sets DialogResult to Yes and closes. Both run
 * InitializeComponent before they apply the translator and the title.
 */
using System;
using System.Windows.Forms;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;

namespace Brivevik.TELIS.Dialogs
{
    public class Konverter_TMX_Dialog : Konverter_Dialog
    {
        #region Variablen
        CheckBox cbk_NachDatum;
        Label lb_Hinweis;
        private System.ComponentModel.IContainer components = null;
        #endregion

        public Konverter_TMX_Dialog()
        {
            Initaliesiere();
        }
        public Konverter_TMX_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "TMX", _GL_Config)
        {
            Initaliesiere();
        }
        /// <summary>
        /// Control creation must come before translation and the title text, which act on the
        /// finished form.
        /// </summary>
        protected void Initaliesiere()
        {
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
            // Despite its NachDatum name and label key, this checkbox shows the stored
            // bAbrechnungszeitraum_TMX flag.
            cbk_NachDatum.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bAbrechnungszeitraum_TMX, 0L);
        }

        protected override void SpeicherEinstellungen()
        {
            // Stored as the text of Checked, "True" or "False", under the same key that
            // ladeEinstellungen reads.
            GL_Config.setVCWert(enum_GLConfig.bAbrechnungszeitraum_TMX, 0L, cbk_NachDatum.Checked.ToString());
            // Yes signals the caller that the flag was written before the form closes.
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void Konverter_TMX_Dialog_Load(object sender, EventArgs e)
        {
            ladeEinstellungen();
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
            this.cbk_NachDatum = new System.Windows.Forms.CheckBox();
            this.lb_Hinweis = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
            this.SuspendLayout();
            // 
            // cbk_NachDatum
            // 
            this.cbk_NachDatum.AutoSize = true;
            this.cbk_NachDatum.Location = new System.Drawing.Point(12, 287);
            this.cbk_NachDatum.Name = "cbk_NachDatum";
            this.cbk_NachDatum.Size = new System.Drawing.Size(306, 17);
            this.cbk_NachDatum.TabIndex = 11;
            this.cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
            this.cbk_NachDatum.UseVisualStyleBackColor = true;
            // 
            // lb_Hinweis
            // 
            this.lb_Hinweis.AutoSize = true;
            this.lb_Hinweis.Location = new System.Drawing.Point(12, 173);
            this.lb_Hinweis.Name = "lb_Hinweis";
            this.lb_Hinweis.Size = new System.Drawing.Size(313, 13);
            this.lb_Hinweis.TabIndex = 12;
            this.lb_Hinweis.Text = "LT_Die_Dateiendung_der_Rechnungsdaten_muss_TSV_lauten.";
            // 
            // Konverter_TMX_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 602);
            this.Controls.Add(this.lb_Hinweis);
            this.Controls.Add(this.cbk_NachDatum);
            this.Name = "Konverter_TMX_Dialog";
            this.Text = "Konverter_TMX_Dialog";
            this.Load += new System.EventHandler(this.Konverter_TMX_Dialog_Load);
            this.Controls.SetChildIndex(this.btn_Speichern, 0);
            this.Controls.SetChildIndex(this.cbk_NachDatum, 0);
            this.Controls.SetChildIndex(this.lb_Hinweis, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
    public class Konverter_EE_RTXT_CSV_Dialog : Konverter_Dialog
    {
        #region Variablen

        Label lb_Hinweis;
        #endregion

        public Konverter_EE_RTXT_CSV_Dialog()
        {
            Initaliesiere();
        }
        public Konverter_EE_RTXT_CSV_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, _str_Modul, _GL_Config)
        {
            Initaliesiere();
        }
        protected void Initaliesiere()
        {
            InitializeComponent();
            translatorData tld = new translatorData();
            if (GL_Config != null)
                tld.AddFeldNamentoDIC(GL_Config.GetComand());
            translator.GetObjectString(this);
            setTitelText(str_Modul);
        }
        #region Allgemeine Methoden
        /// <summary>
        /// Only the base settings are loaded; this dialog has no controls of its own to fill.
        /// </summary>
        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();

        }

        /// <summary>
        /// Nothing is written to GL_Config here, and the base SpeicherEinstellungen is not called,
        /// so saving only confirms and closes.
        /// </summary>
        protected override void SpeicherEinstellungen()
        {

            DialogResult = DialogResult.Yes;
            Close();
        }

        private void Konverter_TMX_Dialog_Load(object sender, EventArgs e)
        {
            ladeEinstellungen();
        }
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lb_Hinweis = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
            this.SuspendLayout();
            // 
            // lb_Hinweis
            // 
            this.lb_Hinweis.AutoSize = true;
            this.lb_Hinweis.Location = new System.Drawing.Point(12, 173);
            this.lb_Hinweis.Name = "lb_Hinweis";
            this.lb_Hinweis.Size = new System.Drawing.Size(314, 13);
            this.lb_Hinweis.TabIndex = 13;
            this.lb_Hinweis.Text = "LT_Die_Dateiendung_der_Rechnungsdaten_muss_REE_lauten.";
            // 
            // Konverter_EE_RTXT_CSV_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(464, 602);
            this.Controls.Add(this.lb_Hinweis);
            this.Name = "Konverter_EE_RTXT_CSV_Dialog";
            this.Load += new System.EventHandler(this.Konverter_EE_RTXT_CSV_Dialog_Load);
            this.Controls.SetChildIndex(this.btn_Speichern, 0);
            this.Controls.SetChildIndex(this.lb_Hinweis, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Wired to Load in InitializeComponent, so the base settings are loaded before the form is
        /// first shown.
        /// </summary>
        private void Konverter_EE_RTXT_CSV_Dialog_Load(object sender, EventArgs e)
        {
            ladeEinstellungen();
        }
    }
}
