/*
 * A settings dialog for the MMO converter that shows options held in GL_Config and writes them
 * back. The constructors build the controls, pass GL_Config.GetComand() to a new translatorData,
 * hand the form to the translator and set the title. On Load, the Sammelrechnungen combo box is
 * filled with the enum_Konverter_Sammelrechnung values before ladeEinstellungen reads each MMO
 * setting into its control. SpeicherEinstellungen writes every control back under the same keys,
 * all at index 0, then closes with DialogResult.Yes. cbk_bTeilrabatt gates the three radio buttons
 * that choose what the discount split is based on.
 */
using System;
using System.Windows.Forms;
using Brivevik.TELIS.Konverter.Settings;
using Brivevik.TELIS.GL;

namespace Brivevik.TELIS.Dialogs
{
    /// <summary>
    /// Speziefiziert den Konverter_Dialog.
    /// </summary>
    public partial class Konverter_MMO_Dialog : Konverter_Dialog
    {
        #region Komponenten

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

        #endregion

        #region Geerbt

        #region Konstruktoren

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Konverter_MMO_Dialog()
        {
            Initaliesiere();
        }
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Konverter_MMO_Dialog(String _strPfad_ELFE, String _strPfad_EDIS, String _strPfad_LOGS, String _str_Modul, GL_Config _GL_Config)
            : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "MMO", _GL_Config)
        {
            // The base dialog always receives the module name "MMO".
            Initaliesiere();
        }

        #endregion

        #endregion

        #region Methoden

        /// <summary>
        /// Initaliesiert die Komponente.
        /// </summary>
        protected void Initaliesiere()
        {
            // InitializeComponent runs first so the controls exist before the translator is handed
            // this form.
            InitializeComponent();
            translatorData TData = new translatorData();
            // Skips the dictionary step when no configuration is set.
            if (GL_Config != null)
                TData.AddFeldNamentoDIC(GL_Config.GetComand());
            translator.GetObjectString(this);
            setTitelText(str_Modul);
        }

        /// <summary>
        /// Läd die Config-Einstellungen.
        /// </summary>
        protected override void ladeEinstellungen()
        {
            base.ladeEinstellungen();

            // Relies on Load having set the combo box's DataSource to the enum values first, so
            // the stored value can be matched to an existing item.
            cmb_Sammelrechnungen.SelectedItem = (enum_Konverter_Sammelrechnung)GL_Config.getVCWert(enum_GLConfig.iSRA_MMO, 0);
            cbk_Dublikat.Checked = (Boolean)GL_Config.getVCWert(enum_GLConfig.bDuplikat_MMO_Einlesen, 0);
            cbk_NachDatum.Checked = (Boolean)GL_Config.getVCWert(enum_GLConfig.bRzD_MMO, 0);

            enum_Konverter_TeilRabatt enuTeilRabatt = (enum_Konverter_TeilRabatt)GL_Config.getVCWert(enum_GLConfig.iTeilrabatt_MMO, 0);

            // Each case sets cbk_bTeilrabatt before the radio buttons. Checking it from unchecked
            // fires cbk_bTeilrabatt_CheckedChanged, which enables the radios and selects Netto, so
            // the radio assignments that follow decide the final choice. Any stored value other
            // than the three listed members clears the check box and every radio.
            switch (enuTeilRabatt)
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


            cbk_Kst.Checked = (Boolean)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeldKST_MMO, 0);
            cbk_Stam2.Checked = (Boolean)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld2_MMO, 0);
            cbk_Stam5.Checked = (Boolean)GL_Config.getVCWert(enum_GLConfig.bSchreibeStammfeld5_MMO, 0);

        }

        /// <summary>
        /// Speichert die Config-Einstellungen.
        /// </summary>
        protected override void SpeicherEinstellungen()
        {
            // The selected item is cast back to the enum and stored as its number, the form that
            // ladeEinstellungen casts back again.
            GL_Config.setVCWert(enum_GLConfig.iSRA_MMO, 0, (int)(enum_Konverter_Sammelrechnung)cmb_Sammelrechnungen.SelectedItem);
            GL_Config.setVCWert(enum_GLConfig.bDuplikat_MMO_Einlesen, 0, cbk_Dublikat.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bRzD_MMO, 0, cbk_NachDatum.Checked.ToString());

            // Writes 1 for Netto, 2 for Variable and 3 for Fix, and 0 when cbk_bTeilrabatt is off.
            // ladeEinstellungen casts the number back to enum_Konverter_TeilRabatt, so these
            // numbers have to agree with that enum.
            if (cbk_bTeilrabatt.Checked)
            {
                if (rb_Rabatt_NET.Checked)
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MMO, 0, 1);

                if (rb_Rabatt_FIX.Checked)
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MMO, 0, 3);

                if (rb_Rabatt_VAR.Checked)
                    GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MMO, 0, 2);
            }
            else
            {
                GL_Config.setVCWert(enum_GLConfig.iTeilrabatt_MMO, 0, 0);
            }

            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeldKST_MMO, 0, cbk_Kst.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld2_MMO, 0, cbk_Stam2.Checked.ToString());
            GL_Config.setVCWert(enum_GLConfig.bSchreibeStammfeld5_MMO, 0, cbk_Stam5.Checked.ToString());
            // Yes tells the caller the settings were stored; Close follows, so the dialog ends
            // only after every value has been written.
            DialogResult = System.Windows.Forms.DialogResult.Yes;
            Close();
        }

        #endregion

        private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Konverter_MMO_Dialog_Load(object sender, EventArgs e)
        {
            // Filling the combo box must come before ladeEinstellungen, because its SelectedItem
            // assignment can only pick an item that already exists.
            cmb_Sammelrechnungen.DataSource = Enum.GetValues(typeof(enum_Konverter_Sammelrechnung));
            this.ladeEinstellungen();
        }

        private void cbk_Stam2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void cbk_Stam5_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checking enables the three radios and preselects Netto. Unchecking only disables them
        /// and leaves their checked state, which SpeicherEinstellungen ignores while the box is
        /// off.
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
    }
}
