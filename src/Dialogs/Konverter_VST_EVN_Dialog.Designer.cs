namespace Brivevik.TELIS.Dialogs
{
    partial class Konverter_VST_EVN_Dialog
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
            this.cbk_Kst = new System.Windows.Forms.CheckBox();
            this.cbk_Stam2 = new System.Windows.Forms.CheckBox();
            this.cbk_Stam5 = new System.Windows.Forms.CheckBox();
            this.grp_StammdatenAusDemEdifactEinlesen = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
            this.grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbk_Kst
            // 
            this.cbk_Kst.AutoSize = true;
            this.cbk_Kst.Location = new System.Drawing.Point(6, 19);
            this.cbk_Kst.Name = "cbk_Kst";
            this.cbk_Kst.Size = new System.Drawing.Size(60, 17);
            this.cbk_Kst.TabIndex = 7;
            this.cbk_Kst.Text = "LT_Kst";
            this.cbk_Kst.UseVisualStyleBackColor = true;
            // 
            // cbk_Stam2
            // 
            this.cbk_Stam2.AutoSize = true;
            this.cbk_Stam2.Location = new System.Drawing.Point(6, 42);
            this.cbk_Stam2.Name = "cbk_Stam2";
            this.cbk_Stam2.Size = new System.Drawing.Size(75, 17);
            this.cbk_Stam2.TabIndex = 8;
            this.cbk_Stam2.Text = "LT_Stam2";
            this.cbk_Stam2.UseVisualStyleBackColor = true;
            this.cbk_Stam2.CheckedChanged += new System.EventHandler(this.cbk_Stam2_CheckedChanged);
            // 
            // cbk_Stam5
            // 
            this.cbk_Stam5.AutoSize = true;
            this.cbk_Stam5.Location = new System.Drawing.Point(6, 65);
            this.cbk_Stam5.Name = "cbk_Stam5";
            this.cbk_Stam5.Size = new System.Drawing.Size(75, 17);
            this.cbk_Stam5.TabIndex = 9;
            this.cbk_Stam5.Text = "LT_Stam5";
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
            // Konverter_VST_EVN_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 602);
            this.Controls.Add(this.grp_StammdatenAusDemEdifactEinlesen);
            this.Name = "Konverter_VST_EVN_Dialog";
            this.Text = "Konverter_DTF_Dialog";
            this.Load += new System.EventHandler(this.Konverter_VST_EVN_Dialog_Load);
            this.Shown += new System.EventHandler(this.Konverter_VST_EVN_Dialog_Shown);
            this.Controls.SetChildIndex(this.btn_Speichern, 0);
            this.Controls.SetChildIndex(this.grp_StammdatenAusDemEdifactEinlesen, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
            this.grp_StammdatenAusDemEdifactEinlesen.ResumeLayout(false);
            this.grp_StammdatenAusDemEdifactEinlesen.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox cbk_Kst;
        private System.Windows.Forms.CheckBox cbk_Stam2;
        private System.Windows.Forms.CheckBox cbk_Stam5;
        private System.Windows.Forms.GroupBox grp_StammdatenAusDemEdifactEinlesen;
    }
}
