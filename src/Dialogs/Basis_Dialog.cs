using System;
using System.Windows.Forms;
using Brivevik.TELIS.Konverter.Settings;

namespace Brivevik.TELIS.Dialogs
{
	public class Basis_Dialog : System.Windows.Forms.Form
	{
		#region Translate
		/// <summary>
		/// Shared by all dialogs; created once for the "de" language.
		/// </summary>
		public static translatorData Translator = new translatorData("de");
		public translator objtranslator;
		#endregion
		/// <summary>
		/// Jede Ebene (Basis_Dialog, Konverter_Dialog, Dialog) setzt in InitializeComponent die
		/// Entwurfsgröße neu; Mono skaliert dann die schon skalierten Steuerelemente erneut, bis
		/// der Speichern-Knopf außerhalb des Fensters liegt. Die Dialoge bleiben in Entwurfsgröße.
		/// </summary>
		public new System.Drawing.SizeF AutoScaleDimensions { get { return base.AutoScaleDimensions; } set { } }

		#region Forms-Designer generated code
		private Controls.TitleBar pan_TitleBar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Konstruktor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public Basis_Dialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Methode
		/// <summary>
		/// Methode, um Window-Titel zusetzen.
		/// </summary>
		/// <param name="str_Titel"></param>
		public void setTitelText(string str_Titel)
		{
			// Keeps the window caption and the custom title bar showing the same text.
			this.Text = str_Titel;
			pan_TitleBar.TitelText = str_Titel;
		}
		#endregion

		#region EreignisMethode
		/// <summary>
		/// Ereignismethode
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Basis_Dialog_Load(object sender, EventArgs e)
		{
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
			this.pan_TitleBar = new Brivevik.TELIS.Controls.TitleBar();
			this.SuspendLayout();
			// 
			// pan_TitleBar
			// 
			this.pan_TitleBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.pan_TitleBar.Location = new System.Drawing.Point(0, 0);
			this.pan_TitleBar.Name = "pan_TitleBar";
			this.pan_TitleBar.Size = new System.Drawing.Size(464, 36);
			this.pan_TitleBar.TabIndex = 0;
			this.pan_TitleBar.TitelText = "LT_Basis_Dialog";
			// 
			// Basis_Dialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(464, 322);
			this.Controls.Add(this.pan_TitleBar);
			this.Name = "Basis_Dialog";
			this.Text = "Basis_Dialog";
			this.Load += new System.EventHandler(this.Basis_Dialog_Load);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
