namespace Brivevik.TELIS.Dialogs
{
    partial class Status
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_Datei = new System.Windows.Forms.Label();
            this.lbl_MaxDateien = new System.Windows.Forms.Label();
            this.lbl_Von = new System.Windows.Forms.Label();
            this.lbl_Datei_Zaehler = new System.Windows.Forms.Label();
            this.lbl_Datei_von = new System.Windows.Forms.Label();
            this.pb_Dateifortschritt = new System.Windows.Forms.ProgressBar();
            this.pb_Dateien = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lbl_Datei
            // 
            this.lbl_Datei.AutoSize = true;
            this.lbl_Datei.Location = new System.Drawing.Point(12, 105);
            this.lbl_Datei.Name = "lbl_Datei";
            this.lbl_Datei.Size = new System.Drawing.Size(44, 13);
            this.lbl_Datei.TabIndex = 13;
            this.lbl_Datei.Text = "<Datei>";
            // 
            // lbl_MaxDateien
            // 
            this.lbl_MaxDateien.AutoSize = true;
            this.lbl_MaxDateien.Location = new System.Drawing.Point(376, 47);
            this.lbl_MaxDateien.Name = "lbl_MaxDateien";
            this.lbl_MaxDateien.Size = new System.Drawing.Size(76, 13);
            this.lbl_MaxDateien.TabIndex = 12;
            this.lbl_MaxDateien.Text = "<MaxDateien>";
            // 
            // lbl_Von
            // 
            this.lbl_Von.AutoSize = true;
            this.lbl_Von.Location = new System.Drawing.Point(325, 47);
            this.lbl_Von.Name = "lbl_Von";
            this.lbl_Von.Size = new System.Drawing.Size(45, 13);
            this.lbl_Von.TabIndex = 11;
            this.lbl_Von.Text = "LT_Von";
            // 
            // lbl_Datei_Zaehler
            // 
            this.lbl_Datei_Zaehler.AutoSize = true;
            this.lbl_Datei_Zaehler.Location = new System.Drawing.Point(245, 47);
            this.lbl_Datei_Zaehler.Name = "lbl_Datei_Zaehler";
            this.lbl_Datei_Zaehler.Size = new System.Drawing.Size(74, 13);
            this.lbl_Datei_Zaehler.TabIndex = 10;
            this.lbl_Datei_Zaehler.Text = "<DateiZähler>";
            // 
            // lbl_Datei_von
            // 
            this.lbl_Datei_von.AutoSize = true;
            this.lbl_Datei_von.Location = new System.Drawing.Point(10, 47);
            this.lbl_Datei_von.Name = "lbl_Datei_von";
            this.lbl_Datei_von.Size = new System.Drawing.Size(75, 13);
            this.lbl_Datei_von.TabIndex = 9;
            this.lbl_Datei_von.Text = "LT_Datei_von";
            // 
            // pb_Dateifortschritt
            // 
            this.pb_Dateifortschritt.Location = new System.Drawing.Point(12, 156);
            this.pb_Dateifortschritt.Name = "pb_Dateifortschritt";
            this.pb_Dateifortschritt.Size = new System.Drawing.Size(440, 27);
            this.pb_Dateifortschritt.TabIndex = 8;
            // 
            // pb_Dateien
            // 
            this.pb_Dateien.Location = new System.Drawing.Point(12, 65);
            this.pb_Dateien.Name = "pb_Dateien";
            this.pb_Dateien.Size = new System.Drawing.Size(440, 27);
            this.pb_Dateien.TabIndex = 7;
            // 
            // Status
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 322);
            this.Controls.Add(this.lbl_Datei);
            this.Controls.Add(this.lbl_MaxDateien);
            this.Controls.Add(this.lbl_Von);
            this.Controls.Add(this.lbl_Datei_Zaehler);
            this.Controls.Add(this.lbl_Datei_von);
            this.Controls.Add(this.pb_Dateifortschritt);
            this.Controls.Add(this.pb_Dateien);
            this.Name = "Status";
            this.Text = "Status_Dialog";
            this.Controls.SetChildIndex(this.pb_Dateien, 0);
            this.Controls.SetChildIndex(this.pb_Dateifortschritt, 0);
            this.Controls.SetChildIndex(this.lbl_Datei_von, 0);
            this.Controls.SetChildIndex(this.lbl_Datei_Zaehler, 0);
            this.Controls.SetChildIndex(this.lbl_Von, 0);
            this.Controls.SetChildIndex(this.lbl_MaxDateien, 0);
            this.Controls.SetChildIndex(this.lbl_Datei, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
