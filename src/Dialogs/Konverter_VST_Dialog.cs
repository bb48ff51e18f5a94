/*
 * Shows and stores the VST converter's options, built on Konverter_Dialog, by mapping its
 * checkboxes and discount radio buttons to VST entries in GL_Config. The constructor builds and
 * translates the controls, the Load event fills them through ladeEinstellungen, and
 * SpeicherEinstellungen writes them back, sets DialogResult.Yes and closes the form. The discount
 * checkbox and its three radio buttons share one stored integer, iTeilrabatt_VST, where Aus means
 * off.
 */
using System;
using System.Windows.Forms;

namespace Brivevik.TELIS.Dialogs
{
    public partial class Konverter_VST_Dialog : Konverter_Dialog
    {
        public Konverter_VST_Dialog()
        {
            Initaliesiere();
        }

        /// <summary>
        /// Passes the fixed module code "VST" to the base constructor; _str_Modul is not forwarded.
        /// </summary>
        public Konverter_VST_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "VST", _GL_Config)
        {
            Initaliesiere();
        }

        protected void Initaliesiere()
        {
            // The controls must exist before the translator processes the form. GL_Config field
            // names are added to the translator's dictionary only when a configuration was given.
            InitializeComponent();
            if (GL_Config != null)
                new Konverter.Settings.translatorData().AddFeldNamentoDIC(GL_Config.GetComand());
            Konverter.Settings.translator.GetObjectString(this);
            setTitelText(str_Modul);
        }
        private void Konverter_VST_Dialog_Shown(object sender, EventArgs e)
        {

        }

        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();
            cbk_Dublikat.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bDuplikat_VST_Einlesen, 0L);
            cbk_NachDatum.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bRzD_VST, 0L);
            // The one stored integer sets both the checkbox and a radio button. The checkbox is
            // set first because changing it runs cbk_bTeilrabatt_CheckedChanged, which checks VAR.
            // For a saved Fix, the checkbox becomes true, the handler checks VAR, and then FIX
            // true with VAR false leaves FIX selected.
            switch ((GL.enum_Konverter_TeilRabatt)GL_Config.getVCWert(GL.enum_GLConfig.iTeilrabatt_VST, 0L))
            {
                case GL.enum_Konverter_TeilRabatt.Netto:
                    cbk_bTeilrabatt.Checked = true;
                    rb_Rabatt_NET.Checked = true;
                    rb_Rabatt_FIX.Checked = false;
                    rb_Rabatt_VAR.Checked = false;
                    break;
                case GL.enum_Konverter_TeilRabatt.Fix:
                    cbk_bTeilrabatt.Checked = true;
                    rb_Rabatt_NET.Checked = false;
                    rb_Rabatt_FIX.Checked = true;
                    rb_Rabatt_VAR.Checked = false;
                    break;
                case GL.enum_Konverter_TeilRabatt.Variable:
                    cbk_bTeilrabatt.Checked = true;
                    rb_Rabatt_NET.Checked = false;
                    rb_Rabatt_FIX.Checked = false;
                    rb_Rabatt_VAR.Checked = true;
                    break;
                // Any value other than Netto, Fix or Variable is handled like Aus: everything is
                // unchecked and the radios stay disabled.
                default:
                case GL.enum_Konverter_TeilRabatt.Aus:
                    cbk_bTeilrabatt.Checked = false;
                    rb_Rabatt_NET.Checked = false;
                    rb_Rabatt_FIX.Checked = false;
                    rb_Rabatt_VAR.Checked = false;
                    break;
            }
            cbk_Kst.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_VST, 0L);
            cbk_Stam2.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_VST, 0L);
            cbk_Stam5.Checked = (bool)GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_VST, 0L);
        }

        protected override void SpeicherEinstellungen()
        {
            GL_Config.setVCWert(GL.enum_GLConfig.bRzD_VST, 0L, cbk_NachDatum.Checked.ToString());
            GL_Config.setVCWert(GL.enum_GLConfig.bDuplikat_VST_Einlesen, 0L, cbk_Dublikat.Checked.ToString());
            // The checkbox decides first, so unchecked always stores Aus, whatever radio is still
            // checked. The radios share one group box, so at most one of the three writes runs. If
            // none is checked, iTeilrabatt_VST keeps its earlier value.
            if (cbk_bTeilrabatt.Checked)
            {
                if (rb_Rabatt_NET.Checked)
                {   GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_VST, 0L, (int)GL.enum_Konverter_TeilRabatt.Netto);   }
                if (rb_Rabatt_FIX.Checked)
                {   GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_VST, 0L, (int)GL.enum_Konverter_TeilRabatt.Fix);   }
                if (rb_Rabatt_VAR.Checked)
                {   GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_VST, 0L, (int)GL.enum_Konverter_TeilRabatt.Variable);   }
            }

            else
            {   GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_VST, 0L, (int)GL.enum_Konverter_TeilRabatt.Aus);   }

            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_VST, 0L, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_VST, 0L, cbk_Stam2.Checked.ToString());
            GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_VST, 0L, cbk_Stam5.Checked.ToString());
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Konverter_VST_Dialog_Load(object sender, EventArgs e)
        {
            ladeEinstellungen();
        }

        private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checking the box enables the radios and preselects VAR, so a choice exists when saving.
        /// Unchecking only disables them and leaves the last radio checked, which
        /// SpeicherEinstellungen then ignores.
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
    }
}
