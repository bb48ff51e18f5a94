/*
 * Shows and stores three master-data flags (Kst, Stam2, Stam5) for a dialog derived from
 * Konverter_Dialog. The Load event fills the checkboxes through ladeEinstellungen from GL_Config's
 * _DTF entries. SpeicherEinstellungen writes them back as "True"/"False" strings, sets
 * DialogResult.Yes and closes the form.
 */
using System;
using System.Windows.Forms;

namespace Brivevik.TELIS.Dialogs
{
    public partial class Konverter_VST_EVN_Dialog : Konverter_Dialog
    {
        public Konverter_VST_EVN_Dialog()
        {
            Initaliesiere();
        }

        /// <summary>
        /// The base receives the fixed module code "DTM"; _str_Modul is not forwarded.
        /// </summary>
        public Konverter_VST_EVN_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "DTM", _GL_Config)
        {
            Initaliesiere();
        }

        protected void Initaliesiere()
        {
            // The controls must exist before the translator processes the form. Unlike the VST
            // dialog, no GL_Config field names are added to the translator's dictionary.
            InitializeComponent();
            Konverter.Settings.translator.GetObjectString(this);
            setTitelText(str_Modul);
        }
        private void Konverter_VST_EVN_Dialog_Shown(object sender, EventArgs e)
        {

        }

        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();
            // Each (bool) cast unboxes the object getVCWert returns and throws
            // InvalidCastException if the stored value is not a bool.
            cbk_Kst.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_DTF, 0L);
            cbk_Stam2.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_DTF, 0L);
            cbk_Stam5.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_DTF, 0L);
        }

        protected override void SpeicherEinstellungen()
        {
            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_DTF, 0L, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_DTF, 0L, cbk_Stam2.Checked.ToString());
            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_DTF, 0L, cbk_Stam5.Checked.ToString());
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Konverter_VST_EVN_Dialog_Load(object sender, EventArgs e)
        {
            ladeEinstellungen();
        }

        private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
        {

        }

    }
}
