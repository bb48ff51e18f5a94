namespace Brivevik.TELIS.Controls {
	partial class TitleBar {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBar));
			this.gradientPanel_UC1 = new GradientPanel_UC();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbl_DialogTitel = new System.Windows.Forms.Label();
			this.gradientPanel_UC1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel_UC1
			// 
			this.gradientPanel_UC1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gradientPanel_UC1.BackgroundImage")));
			this.gradientPanel_UC1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.gradientPanel_UC1.Controls.Add(this.lbl_DialogTitel);
			this.gradientPanel_UC1.Controls.Add(this.panel1);
			this.gradientPanel_UC1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gradientPanel_UC1.EndColor = System.Drawing.Color.LightSteelBlue;
			this.gradientPanel_UC1.Location = new System.Drawing.Point(0, 0);
			this.gradientPanel_UC1.Name = "gradientPanel_UC1";
			this.gradientPanel_UC1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			this.gradientPanel_UC1.Size = new System.Drawing.Size(336, 35);
			this.gradientPanel_UC1.StartColor = System.Drawing.Color.RoyalBlue;
			this.gradientPanel_UC1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.BackgroundImage = global::TEL_Konverter.Properties.Resources.LogoTelis;
			this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(10, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(70, 35);
			this.panel1.TabIndex = 0;
			// 
			// lbl_DialogTitel
			// 
			this.lbl_DialogTitel.BackColor = System.Drawing.Color.Transparent;
			this.lbl_DialogTitel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbl_DialogTitel.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_DialogTitel.Location = new System.Drawing.Point(80, 0);
			this.lbl_DialogTitel.Name = "lbl_DialogTitel";
			this.lbl_DialogTitel.Size = new System.Drawing.Size(256, 35);
			this.lbl_DialogTitel.TabIndex = 1;
			this.lbl_DialogTitel.Text = "<Titel>";
			this.lbl_DialogTitel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// TitleBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gradientPanel_UC1);
			this.Name = "TitleBar";
			this.Size = new System.Drawing.Size(336, 35);
			this.gradientPanel_UC1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private GradientPanel_UC gradientPanel_UC1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbl_DialogTitel;
	}
}
