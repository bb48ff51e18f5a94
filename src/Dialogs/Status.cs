/*
 * A progress dialog with two bars: pb_Dateien counts processed files and pb_Dateifortschritt
 * tracks progress inside the current file. Callers set each maximum, then call doDateien once per
 * file and doDateifortschritt once per step. Both bars start at 0 of 100 with a step of 1.
 */
using Brivevik.TELIS.Konverter.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brivevik.TELIS.Dialogs
{
    /// <summary>
    /// Zeigt den Fortschritt der Dateiverarbeitung an.
    /// </summary>
    public partial class Status : Basis_Dialog
    {
        #region Komponenten

        private Label lbl_Datei;
        private Label lbl_MaxDateien;
        private Label lbl_Datei_Zaehler;
        private ProgressBar pb_Dateifortschritt;
        private ProgressBar pb_Dateien;
        internal Label lbl_Von;
        internal Label lbl_Datei_von;

        #endregion

        #region Geerbt

        #region Konstruktoren

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public Status()
        {
            InitializeComponent();
            pb_Dateien.Step=1;
            pb_Dateien.Maximum = 100;
            pb_Dateien.Value = 0;

            pb_Dateifortschritt.Step = 1;
            pb_Dateifortschritt.Maximum = 100;
            pb_Dateifortschritt.Value = 0;
        }

        #endregion

        #endregion

        #region Methoden

        public void setDateien_Maximum(int i_Max)
        {
            pb_Dateien.Maximum = i_Max;
            lbl_MaxDateien.Text = i_Max.ToString();
        }

        /// <summary>
        /// PerformStep adds Step (1) and stops at Maximum. With a maximum of 3, the third call
        /// shows 3 and turns the bar green, while earlier calls leave it blue.
        /// </summary>
        public void doDateien()
        {
            pb_Dateien.PerformStep();
            lbl_Datei_Zaehler.Text =pb_Dateien.Value.ToString() ;

            if(pb_Dateien.Value == pb_Dateien.Maximum)
            {
                pb_Dateien.ForeColor = Color.Green;
            }
            else
            {
                pb_Dateien.ForeColor = Color.Blue;
            }
        }

        public void SetDateifortschritt_Maximum(int i_Max,String str_Datei)
        {
            SetDateifortschritt_Maximum(i_Max);
            lbl_Datei.Text = str_Datei;
        }

        /// <summary>
        /// Also refreshes the file counter label, taking its value from pb_Dateien and not from
        /// this bar.
        /// </summary>
        public void SetDateifortschritt_Maximum(int i_Max)
        {
            pb_Dateifortschritt.Maximum = i_Max;
            lbl_Datei_Zaehler.Text = pb_Dateien.Value.ToString();
        }



        /// <summary>
        /// Reaching Maximum sets the bar back to 0. With Maximum 4, the fourth call shows an empty
        /// bar and the fifth starts again at 1.
        /// </summary>
        public void doDateifortschritt()
        {
            pb_Dateifortschritt.PerformStep();

            if (pb_Dateifortschritt.Value == pb_Dateifortschritt.Maximum)
            {
                pb_Dateifortschritt.Value =0;
            }
        }

        #endregion
    }
}
