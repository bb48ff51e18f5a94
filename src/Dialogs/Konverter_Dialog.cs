/*
 * Base settings form for one converter module. It shows the module's folders and its decimal-place
 * setting, all read-only. Initaliesiere stores the paths, module name and GL_Config in protected
 * fields. A subclass then calls ladeEinstellungen, for example from its Load handler as
 * Konverter_HeliNet_Dialog does, to copy those values into the controls. The save button only
 * forwards to the virtual SpeicherEinstellungen, which subclasses override.
 */
using System;
using System.Windows.Forms;

using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;

namespace Brivevik.TELIS.Dialogs
{
	public class Konverter_Dialog : Basis_Dialog
	{
		#region Forms-Designer generated code
		/// <summary>
		/// These five fields are set only by Initaliesiere. After the parameterless constructor
		/// they stay null.
		/// </summary>
		protected GL.GL_Config GL_Config;
		protected string str_Modul;
		protected string strPfad_ELFE;
		protected string strPfad_EDIS;
		protected string strPfad_LOGS;
		protected Label lbl_AnzahlNachkommastellen;
		protected NumericUpDown nud_AnzahlNachkommastellen;
		private GroupBox grp_NurzurInfo;
		private Label lbl_Pfad_Detail;
		private Label lbl_Pfad_Log;
		private Label lbl_Pfad_ELFE;
		private TextBox txt_Pfad_Detail;
		private TextBox txt_Pfad_Log;
		private TextBox txt_Pfad_ELFE;
		private Label lbl_Konverterversion;
		private Label lbl_Konverterstand;
		protected Button btn_Speichern;
		protected System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Konstruktor
		/// <summary>
		///Konstruktor
		/// </summary>
		public Konverter_Dialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent, so the form passed in already holds all its
			// controls.
			translator.GetObjectString(this);
		}
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="_strPfad_ELFE"></param>
		/// <param name="_strPfad_EDIS"></param>
		/// <param name="_strPfad_LOGS"></param>
		/// <param name="_str_Modul"></param>
		/// <param name="_GL_Config"></param>
		public Konverter_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
		{
			// This constructor does not chain to the parameterless one, so InitializeComponent
			// runs exactly once, inside Initaliesiere.
			Initaliesiere(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, _str_Modul, _GL_Config);
		}
		/// <summary>
		/// Intigiolisierung
		/// </summary>
		/// <param name="_strPfad_ELFE"></param>
		/// <param name="_strPfad_EDIS"></param>
		/// <param name="_strPfad_LOGS"></param>
		/// <param name="_str_Modul"></param>
		/// <param name="_GL_Config"></param>
		protected void Initaliesiere(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
		{
			InitializeComponent();

			GL_Config = _GL_Config;
			str_Modul = _str_Modul;
			strPfad_ELFE = _strPfad_ELFE;
			strPfad_EDIS = _strPfad_EDIS;
			strPfad_LOGS = _strPfad_LOGS;
			translator.GetObjectString(this);

		}
		#endregion

		#region EreignisMethode
		/// <summary>
		/// Creates a new ToolTip each time Shown fires. Its text is the key string as written.
		/// </summary>
		private void Konverter_Dialog_Shown(object sender, EventArgs e)
		{
			ToolTip tt = new ToolTip();
			tt.SetToolTip(nud_AnzahlNachkommastellen, "TT_Nur_zur_Info");
		}
		/// <summary>
		/// Reads GL_Config, so it needs the parameterized constructor to have run. Worked example
		/// of the clamp: a stored 6 gives Min(4, 6) = 4 and then Max(2, 4) = 4, while a missing row
		/// gives 0, which becomes 2.
		/// </summary>
		protected virtual void ladeEinstellungen()
		{
			// The stored value is an int; a missing row yields 0. It is clamped to the 2 to 4 range
			// of the NumericUpDown, which rejects other values with an exception.
			nud_AnzahlNachkommastellen.Value = Math.Max(nud_AnzahlNachkommastellen.Minimum, Math.Min(nud_AnzahlNachkommastellen.Maximum, (int)GL_Config.getVCWert(enum_GLConfig.iDecimalPlaces, 0)));
			txt_Pfad_ELFE.Text = strPfad_ELFE;
			txt_Pfad_Log.Text = strPfad_LOGS;
			txt_Pfad_Detail.Text = strPfad_EDIS;
		}
		/// <summary>
		/// Empty hook reached through the save button. Overrides decide what saving means.
		/// </summary>
		protected virtual void SpeicherEinstellungen()
		{
		}
		private void btn_Speichern_Click(object sender, EventArgs e)
		{
			SpeicherEinstellungen();
		}
		#endregion

		#region Methode
		/// <summary>
		/// The button is anchored bottom-right, so a position set here moves with later resizes of
		/// the form.
		/// </summary>
		protected void set_btn_Speichern_Location(System.Drawing.Point _Position)
		{
			btn_Speichern.Location = _Position;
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
			this.lbl_AnzahlNachkommastellen = new System.Windows.Forms.Label();
			this.nud_AnzahlNachkommastellen = new System.Windows.Forms.NumericUpDown();
			this.btn_Speichern = new System.Windows.Forms.Button();
			this.grp_NurzurInfo = new System.Windows.Forms.GroupBox();
			this.txt_Pfad_Detail = new System.Windows.Forms.TextBox();
			this.txt_Pfad_Log = new System.Windows.Forms.TextBox();
			this.txt_Pfad_ELFE = new System.Windows.Forms.TextBox();
			this.lbl_Pfad_Detail = new System.Windows.Forms.Label();
			this.lbl_Pfad_Log = new System.Windows.Forms.Label();
			this.lbl_Pfad_ELFE = new System.Windows.Forms.Label();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.lbl_Konverterversion = new System.Windows.Forms.Label();
			this.lbl_Konverterstand = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
			this.grp_NurzurInfo.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbl_AnzahlNachkommastellen
			// 
			this.lbl_AnzahlNachkommastellen.AutoSize = true;
			this.lbl_AnzahlNachkommastellen.Location = new System.Drawing.Point(6, 27);
			this.lbl_AnzahlNachkommastellen.Name = "lbl_AnzahlNachkommastellen";
			this.lbl_AnzahlNachkommastellen.Size = new System.Drawing.Size(154, 13);
			this.lbl_AnzahlNachkommastellen.TabIndex = 1;
			this.lbl_AnzahlNachkommastellen.Text = "LT_Anzahl_Nachkommastellen";
			// 
			// nud_AnzahlNachkommastellen
			// 
			this.nud_AnzahlNachkommastellen.Enabled = false;
			this.nud_AnzahlNachkommastellen.Location = new System.Drawing.Point(374, 20);
			this.nud_AnzahlNachkommastellen.Maximum = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.nud_AnzahlNachkommastellen.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.nud_AnzahlNachkommastellen.Name = "nud_AnzahlNachkommastellen";
			this.nud_AnzahlNachkommastellen.Size = new System.Drawing.Size(60, 20);
			this.nud_AnzahlNachkommastellen.TabIndex = 2;
			this.nud_AnzahlNachkommastellen.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
			// 
			// btn_Speichern
			// 
			this.btn_Speichern.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Speichern.Location = new System.Drawing.Point(366, 567);
			this.btn_Speichern.Name = "btn_Speichern";
			this.btn_Speichern.Size = new System.Drawing.Size(86, 23);
			this.btn_Speichern.TabIndex = 3;
			this.btn_Speichern.Text = "LT_Speichern";
			this.btn_Speichern.UseVisualStyleBackColor = true;
			this.btn_Speichern.Click += new System.EventHandler(this.btn_Speichern_Click);
			// 
			// grp_NurzurInfo
			// 
			this.grp_NurzurInfo.Controls.Add(this.txt_Pfad_Detail);
			this.grp_NurzurInfo.Controls.Add(this.txt_Pfad_Log);
			this.grp_NurzurInfo.Controls.Add(this.txt_Pfad_ELFE);
			this.grp_NurzurInfo.Controls.Add(this.lbl_Pfad_Detail);
			this.grp_NurzurInfo.Controls.Add(this.lbl_Pfad_Log);
			this.grp_NurzurInfo.Controls.Add(this.lbl_Pfad_ELFE);
			this.grp_NurzurInfo.Controls.Add(this.lbl_AnzahlNachkommastellen);
			this.grp_NurzurInfo.Controls.Add(this.nud_AnzahlNachkommastellen);
			this.grp_NurzurInfo.Location = new System.Drawing.Point(12, 42);
			this.grp_NurzurInfo.Name = "grp_NurzurInfo";
			this.grp_NurzurInfo.Size = new System.Drawing.Size(440, 128);
			this.grp_NurzurInfo.TabIndex = 4;
			this.grp_NurzurInfo.TabStop = false;
			this.grp_NurzurInfo.Text = "LT_Nur_zur_Info";
			// 
			// txt_Pfad_Detail
			// 
			this.txt_Pfad_Detail.Location = new System.Drawing.Point(180, 100);
			this.txt_Pfad_Detail.Name = "txt_Pfad_Detail";
			this.txt_Pfad_Detail.Size = new System.Drawing.Size(254, 20);
			this.txt_Pfad_Detail.TabIndex = 8;
			// 
			// txt_Pfad_Log
			// 
			this.txt_Pfad_Log.Location = new System.Drawing.Point(180, 74);
			this.txt_Pfad_Log.Name = "txt_Pfad_Log";
			this.txt_Pfad_Log.Size = new System.Drawing.Size(254, 20);
			this.txt_Pfad_Log.TabIndex = 7;
			// 
			// txt_Pfad_ELFE
			// 
			this.txt_Pfad_ELFE.Location = new System.Drawing.Point(180, 47);
			this.txt_Pfad_ELFE.Name = "txt_Pfad_ELFE";
			this.txt_Pfad_ELFE.Size = new System.Drawing.Size(254, 20);
			this.txt_Pfad_ELFE.TabIndex = 6;
			// 
			// lbl_Pfad_Detail
			// 
			this.lbl_Pfad_Detail.AutoSize = true;
			this.lbl_Pfad_Detail.Location = new System.Drawing.Point(6, 103);
			this.lbl_Pfad_Detail.Name = "lbl_Pfad_Detail";
			this.lbl_Pfad_Detail.Size = new System.Drawing.Size(81, 13);
			this.lbl_Pfad_Detail.TabIndex = 5;
			this.lbl_Pfad_Detail.Text = "LT_Path_Detail";
			// 
			// lbl_Pfad_Log
			// 
			this.lbl_Pfad_Log.AutoSize = true;
			this.lbl_Pfad_Log.Location = new System.Drawing.Point(6, 77);
			this.lbl_Pfad_Log.Name = "lbl_Pfad_Log";
			this.lbl_Pfad_Log.Size = new System.Drawing.Size(72, 13);
			this.lbl_Pfad_Log.TabIndex = 4;
			this.lbl_Pfad_Log.Text = "LT_Path_Log";
			// 
			// lbl_Pfad_ELFE
			// 
			this.lbl_Pfad_ELFE.AutoSize = true;
			this.lbl_Pfad_ELFE.Location = new System.Drawing.Point(6, 50);
			this.lbl_Pfad_ELFE.Name = "lbl_Pfad_ELFE";
			this.lbl_Pfad_ELFE.Size = new System.Drawing.Size(80, 13);
			this.lbl_Pfad_ELFE.TabIndex = 3;
			this.lbl_Pfad_ELFE.Text = "LT_Path_ELFE";
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.flowLayoutPanel1.Controls.Add(this.lbl_Konverterversion);
			this.flowLayoutPanel1.Controls.Add(this.lbl_Konverterstand);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(21, 567);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(339, 23);
			this.flowLayoutPanel1.TabIndex = 7;
			this.flowLayoutPanel1.Visible = false;
			// 
			// lbl_Konverterversion
			// 
			this.lbl_Konverterversion.AutoSize = true;
			this.lbl_Konverterversion.BackColor = System.Drawing.SystemColors.Window;
			this.lbl_Konverterversion.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbl_Konverterversion.Location = new System.Drawing.Point(3, 0);
			this.lbl_Konverterversion.Name = "lbl_Konverterversion";
			this.lbl_Konverterversion.Size = new System.Drawing.Size(123, 15);
			this.lbl_Konverterversion.TabIndex = 7;
			this.lbl_Konverterversion.Text = "<@Konverterversion@>";
			// 
			// lbl_Konverterstand
			// 
			this.lbl_Konverterstand.AutoSize = true;
			this.lbl_Konverterstand.BackColor = System.Drawing.SystemColors.Window;
			this.lbl_Konverterstand.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbl_Konverterstand.Location = new System.Drawing.Point(132, 0);
			this.lbl_Konverterstand.Name = "lbl_Konverterstand";
			this.lbl_Konverterstand.Size = new System.Drawing.Size(115, 15);
			this.lbl_Konverterstand.TabIndex = 8;
			this.lbl_Konverterstand.Text = "<@Konverterstand@>";
			// 
			// Konverter_Dialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(464, 602);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Controls.Add(this.grp_NurzurInfo);
			this.Controls.Add(this.btn_Speichern);
			this.Name = "Konverter_Dialog";
			this.Text = "Konverter_Dialog";
			this.Shown += new System.EventHandler(this.Konverter_Dialog_Shown);
			this.Controls.SetChildIndex(this.btn_Speichern, 0);
			this.Controls.SetChildIndex(this.grp_NurzurInfo, 0);
			this.Controls.SetChildIndex(this.flowLayoutPanel1, 0);
			((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
			this.grp_NurzurInfo.ResumeLayout(false);
			this.grp_NurzurInfo.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
