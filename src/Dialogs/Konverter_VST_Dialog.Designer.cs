namespace Brivevik.TELIS.Dialogs
{
    public partial class Konverter_VST_Dialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbk_Dublikat = new System.Windows.Forms.CheckBox();
            this.cbk_Kst = new System.Windows.Forms.CheckBox();
            this.cbk_Stam2 = new System.Windows.Forms.CheckBox();
            this.cbk_Stam5 = new System.Windows.Forms.CheckBox();
            this.grp_StammdatenAusDemEdifactEinlesen = new System.Windows.Forms.GroupBox();
            this.cbk_NachDatum = new System.Windows.Forms.CheckBox();
            this.cbk_bTeilrabatt = new System.Windows.Forms.CheckBox();
            this.grp_Rabatte_nach = new System.Windows.Forms.GroupBox();
            this.rb_Rabatt_FIX = new System.Windows.Forms.RadioButton();
            this.rb_Rabatt_VAR = new System.Windows.Forms.RadioButton();
            this.rb_Rabatt_NET = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
            this.grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
            this.grp_Rabatte_nach.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbk_Dublikat
            // 
            this.cbk_Dublikat.AutoSize = true;
            this.cbk_Dublikat.Location = new System.Drawing.Point(12, 199);
            this.cbk_Dublikat.Name = "cbk_Dublikat";
            this.cbk_Dublikat.Size = new System.Drawing.Size(129, 17);
            this.cbk_Dublikat.TabIndex = 3;
            this.cbk_Dublikat.Text = "LT_Duplikat_einlesen";
            this.cbk_Dublikat.UseVisualStyleBackColor = true;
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
            // cbk_Stam2
            // 
            this.cbk_Stam2.AutoSize = true;
            this.cbk_Stam2.Location = new System.Drawing.Point(6, 42);
            this.cbk_Stam2.Name = "cbk_Stam2";
            this.cbk_Stam2.Size = new System.Drawing.Size(81, 17);
            this.cbk_Stam2.TabIndex = 8;
            this.cbk_Stam2.Text = "LTF_Stam2";
            this.cbk_Stam2.UseVisualStyleBackColor = true;
            this.cbk_Stam2.CheckedChanged += new System.EventHandler(this.cbk_Stam2_CheckedChanged);
            // 
            // cbk_Stam5
            // 
            this.cbk_Stam5.AutoSize = true;
            this.cbk_Stam5.Location = new System.Drawing.Point(6, 65);
            this.cbk_Stam5.Name = "cbk_Stam5";
            this.cbk_Stam5.Size = new System.Drawing.Size(81, 17);
            this.cbk_Stam5.TabIndex = 9;
            this.cbk_Stam5.Text = "LTF_Stam5";
            this.cbk_Stam5.UseVisualStyleBackColor = true;
            this.cbk_Stam5.CheckedChanged += new System.EventHandler(this.cbk_Stam5_CheckedChanged);
            // 
            // grp_StammdatenAusDemEdifactEinlesen
            // 
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam5);
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Stam2);
            this.grp_StammdatenAusDemEdifactEinlesen.Controls.Add(this.cbk_Kst);
            this.grp_StammdatenAusDemEdifactEinlesen.Location = new System.Drawing.Point(12, 373);
            this.grp_StammdatenAusDemEdifactEinlesen.Name = "grp_StammdatenAusDemEdifactEinlesen";
            this.grp_StammdatenAusDemEdifactEinlesen.Size = new System.Drawing.Size(440, 188);
            this.grp_StammdatenAusDemEdifactEinlesen.TabIndex = 10;
            this.grp_StammdatenAusDemEdifactEinlesen.TabStop = false;
            this.grp_StammdatenAusDemEdifactEinlesen.Text = "LT_Stammdaten_aus_dem_Edifact_einlesen";
            // 
            // cbk_NachDatum
            // 
            this.cbk_NachDatum.AutoSize = true;
            this.cbk_NachDatum.Location = new System.Drawing.Point(12, 176);
            this.cbk_NachDatum.Name = "cbk_NachDatum";
            this.cbk_NachDatum.Size = new System.Drawing.Size(306, 17);
            this.cbk_NachDatum.TabIndex = 12;
            this.cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
            this.cbk_NachDatum.UseVisualStyleBackColor = true;
            // 
            // cbk_bTeilrabatt
            // 
            this.cbk_bTeilrabatt.AutoSize = true;
            this.cbk_bTeilrabatt.Location = new System.Drawing.Point(12, 222);
            this.cbk_bTeilrabatt.Name = "cbk_bTeilrabatt";
            this.cbk_bTeilrabatt.Size = new System.Drawing.Size(236, 17);
            this.cbk_bTeilrabatt.TabIndex = 13;
            this.cbk_bTeilrabatt.Text = "LT_Aufteilung_der_Rabatte_auf_Belegsatze";
            this.cbk_bTeilrabatt.UseVisualStyleBackColor = true;
            this.cbk_bTeilrabatt.CheckedChanged += new System.EventHandler(this.cbk_bTeilrabatt_CheckedChanged);
            // 
            // grp_Rabatte_nach
            // 
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_FIX);
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_VAR);
            this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_NET);
            this.grp_Rabatte_nach.Location = new System.Drawing.Point(18, 246);
            this.grp_Rabatte_nach.Name = "grp_Rabatte_nach";
            this.grp_Rabatte_nach.Size = new System.Drawing.Size(434, 47);
            this.grp_Rabatte_nach.TabIndex = 14;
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
            // Konverter_VST_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 602);
            this.Controls.Add(this.grp_Rabatte_nach);
            this.Controls.Add(this.cbk_bTeilrabatt);
            this.Controls.Add(this.cbk_NachDatum);
            this.Controls.Add(this.grp_StammdatenAusDemEdifactEinlesen);
            this.Controls.Add(this.cbk_Dublikat);
            this.Name = "Konverter_VST_Dialog";
            this.Text = "Konverter_DTF_Dialog";
            this.Load += new System.EventHandler(this.Konverter_VST_Dialog_Load);
            this.Shown += new System.EventHandler(this.Konverter_VST_Dialog_Shown);
            this.Controls.SetChildIndex(this.btn_Speichern, 0);
            this.Controls.SetChildIndex(this.cbk_Dublikat, 0);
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

        private System.Windows.Forms.CheckBox cbk_Dublikat;
        private System.Windows.Forms.CheckBox cbk_Kst;
        private System.Windows.Forms.CheckBox cbk_Stam2;
        private System.Windows.Forms.CheckBox cbk_Stam5;
        private System.Windows.Forms.GroupBox grp_StammdatenAusDemEdifactEinlesen;
        private System.Windows.Forms.CheckBox cbk_NachDatum;
        private System.Windows.Forms.CheckBox cbk_bTeilrabatt;
        private System.Windows.Forms.GroupBox grp_Rabatte_nach;
        private System.Windows.Forms.RadioButton rb_Rabatt_FIX;
        private System.Windows.Forms.RadioButton rb_Rabatt_VAR;
        private System.Windows.Forms.RadioButton rb_Rabatt_NET;
    }
}
