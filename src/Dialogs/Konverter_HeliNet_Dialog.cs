using System;
using System.Windows.Forms;

using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;

namespace Brivevik.TELIS.Dialogs
{
	public class Konverter_HeliNet_Dialog : Konverter_Dialog
	{
		#region Forms-Designer generated code
		private System.Windows.Forms.Label lb_Hinweis;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Konstruktor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Konverter_HeliNet_Dialog()
		{
			Initaliesiere();
		}
		/// <summary>
		/// The module argument is passed to the base, which also
		/// becomes the window title.
		/// </summary>
		public Konverter_HeliNet_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
			: base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, _str_Modul, _GL_Config)
		{
			// The base constructor has already built its controls; this adds only this class's own
			// controls on top.
			Initaliesiere();
		}
		protected void Initaliesiere()
		{
			InitializeComponent();
			// Needs GL_Config, which the parameterless constructor leaves null, so that path skips
			// this.
			if (GL_Config != null)
				new Brivevik.TELIS.Konverter.Settings.translatorData().AddFeldNamentoDIC(GL_Config.GetComand());
			translator.GetObjectString(this);
			setTitelText(str_Modul);
		}
		#endregion

		#region Methode
		protected override void ladeEinstellungen()
		{
			base.ladeEinstellungen();
		}
		protected override void SpeicherEinstellungen()
		{
			// Saving only closes the dialog with Yes; the caller reads the result.
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}
		#endregion

		#region EreignisMethode
		private void Konverter_TMX_Dialog_Load(object sender, EventArgs e)
		{
			// Settings load on Load, after construction, so all controls and paths are set.
			ladeEinstellungen();
		}
		#endregion

		#region Vom Forms-Designer generated code - Dispose(), InitializeComponent()
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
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
			this.lb_Hinweis.Size = new System.Drawing.Size(307, 13);
			this.lb_Hinweis.TabIndex = 12;
			this.lb_Hinweis.Text = "LT_Die_Dateiendung_der_Rechnungsdaten_muss_txt_Lauten.";
			// 
			// Konverter_HeliNet_Dialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(464, 602);
			this.Controls.Add(this.lb_Hinweis);
			this.Name = "Konverter_HeliNet_Dialog";
			this.Text = "Konverter_TMX_Dialog";
			this.Load += new System.EventHandler(this.Konverter_TMX_Dialog_Load);
			this.Controls.SetChildIndex(this.btn_Speichern, 0);
			this.Controls.SetChildIndex(this.lb_Hinweis, 0);
			((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion
	}
}
