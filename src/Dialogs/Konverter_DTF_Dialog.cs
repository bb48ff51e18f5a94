/*
 * Keeps the converter's DTF options in a settings dialog: on Load the two combo boxes are filled
 * with enum values and the stored GL_Config values are copied into the controls; on save the
 * controls are written back to GL_Config and the dialog closes with DialogResult.Yes. Each option
 * maps to its own enum_GLConfig key, all read and written at index 0. The discount checkbox
 * controls the three discount radio buttons, and its CheckedChanged handler also runs while
 * settings are being loaded.
 */
using System;
using System.Windows.Forms;
using Brivevik.TELIS.Konverter.Settings;
using Brivevik.TELIS.GL;

namespace Brivevik.TELIS.Dialogs
{
    public partial class Konverter_DTF_Dialog : Konverter_Dialog
    {
        public Konverter_DTF_Dialog()
        {
            Initaliesiere();
        }
        public Konverter_DTF_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, Brivevik.TELIS.GL.GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "DTF", _GL_Config)
        {
            Initaliesiere();
        }
        /// <summary>
        /// Both constructors call this, so the controls and the title are set up however the dialog
        /// is created.
        /// </summary>
        protected void Initaliesiere()
        {

            // Must run first, because the translator call and setTitelText act on controls that
            // only exist after this.
            InitializeComponent();
            translatorData _tranData = new translatorData();
            if (GL_Config != null)
                _tranData.AddFeldNamentoDIC(GL_Config.GetComand());
            // Runs after the optional GL_Config command names have been added, and only once the
            // controls exist.
            translator.GetObjectString(this);
            setTitelText(str_Modul);
        }

        private void Konverter_DTF_Dialog_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Calls the base loader first, then fills the DTF-specific controls. This depends on Load
        /// having already bound the combo boxes.
        /// </summary>
        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();
            // The stored value is cast to the enum so that it matches an item in the bound list; a
            // plain int would not match any item.
            cmb_Sammelrechnungen.SelectedItem = (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA, 0);
            cbk_Dublikat.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen, 0);
            cbk_Dublikat_ELSY.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bDuplikat_SYS_Einlesen, 0);
            cbk_bMSN.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bMSN, 0);
            cbk_NachDatum.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bRzD, 0);
            cbk_NachDatumSYS.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bRzD_SYS, 0);
            // Sets the checkbox before the radio buttons. Checking cbk_bTeilrabatt fires its
            // handler, which enables the radios and selects Variable. The lines after it then
            // override that with the stored choice; for example, a stored Fix ends with only
            // rb_Rabatt_FIX checked.
            switch ((enum_Konverter_TeilRabatt)GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_DTK, 0))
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

            // Uses the same enum cast as the Sammelrechnung combo box, so the stored value can
            // match an item in the bound list.
            cmb_BKTO.SelectedItem = (enum_Konverter_BKTO)GL_Config.getVCWert(enum_GLConfig.iBKTO_DTF, 0);
            cbk_Kst.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_DTF, 0);
            cbk_Stam2.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_DTF, 0);
            cbk_Stam3.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld3_DTF, 0);
            cbk_Stam4.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld4_DTF, 0);
            cbk_Stam5.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_DTF, 0);
            cbk_Stam7.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld7_DTF, 0);
            cbk_Stam8.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld8_DTF, 0);
            cbk_Stam9.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld9_DTF, 0);
            cbk_Stam10.Checked = (bool)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld10_DTF, 0);

        }

        /// <summary>
        /// Booleans are stored as the strings "True"/"False" from bool.ToString(), and the loader
        /// casts the value read back to bool.
        /// </summary>
        protected override void SpeicherEinstellungen()
        {
            // SelectedItem is unboxed to the enum and then converted to int, which is the form the
            // loader casts back.
            GL_Config.setVCWert(enum_GLConfig.iSRA, 0, (int)((enum_Konverter_Sammelrechnung)cmb_Sammelrechnungen.SelectedItem));
            GL_Config.setVCWert(enum_GLConfig.bMSN, 0, cbk_bMSN.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bRzD, 0, cbk_NachDatum.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bRzD_SYS, 0, cbk_NachDatumSYS.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bDuplikat_DTF_Einlesen, 0, cbk_Dublikat.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bDuplikat_SYS_Einlesen, 0, cbk_Dublikat_ELSY.Checked.ToString());
            // The codes written are 1 for Netto, 2 for Variable, 3 for Fix, and 0 when the option
            // is off. The radios share grp_Rabatte_nach, so at most one branch runs.
            if (cbk_bTeilrabatt.Checked)
            {
                if (rb_Rabatt_NET.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_DTK, 0, 1);
                }
                if (rb_Rabatt_FIX.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_DTK, 0, 3);
                }
                if (rb_Rabatt_VAR.Checked)
                {
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_DTK, 0, 2);
                }
            }
            else
            {
                GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_DTK, 0, 0);
            }

            GL_Config.setVCWert(enum_GLConfig.iBKTO_DTF, 0, (int)((enum_Konverter_BKTO)cmb_BKTO.SelectedItem));
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeldKST_DTF, 0, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld2_DTF, 0, cbk_Stam2.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld3_DTF, 0, cbk_Stam3.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld4_DTF, 0, cbk_Stam4.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld5_DTF, 0, cbk_Stam5.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld7_DTF, 0, cbk_Stam7.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld8_DTF, 0, cbk_Stam8.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld9_DTF, 0, cbk_Stam9.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld10_DTF, 0, cbk_Stam10.Checked.ToString());
            // Closes only after every value has been written, so the caller sees Yes once
            // GL_Config holds the full new set.
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Binds the combo boxes before loading, so that setting SelectedItem in ladeEinstellungen
        /// can find a matching entry.
        /// </summary>
        private void Konverter_DTF_Dialog_Load(object sender, EventArgs e)
        {
            // Each combo box lists every value of its enum, in the order Enum.GetValues returns
            // them.
            cmb_Sammelrechnungen.DataSource = Enum.GetValues(typeof(enum_Konverter_Sammelrechnung));
            cmb_BKTO.DataSource = Enum.GetValues(typeof(enum_Konverter_BKTO));
            ladeEinstellungen();

        }
        private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
        {

     
        }

        /// <summary>
        /// Enables the three discount radios only while the option is checked. Unchecking disables
        /// them but leaves their checked state unchanged; save ignores them in that case.
        /// </summary>
        private void cbk_bTeilrabatt_CheckedChanged(object sender, EventArgs e)
        {

            if (cbk_bTeilrabatt.Checked)
            {
                rb_Rabatt_FIX.Enabled = true;
                rb_Rabatt_NET.Enabled = true;
                rb_Rabatt_VAR.Enabled = true;
                // Selects Variable by default each time the option is switched on, so one choice
                // is always set when the user turns it on.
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
