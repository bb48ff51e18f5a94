/*
 * Settings dialog for the DTM converter that fills its check boxes, combo box and radio buttons
 * from GL_Config and writes them back on save. The Load handler binds the combo box to the enum
 * values and then calls ladeEinstellungen. SpeicherEinstellungen writes each control to its config
 * key, sets DialogResult to Yes and closes the form. The partial-discount check box controls the
 * three radio buttons, and its CheckedChanged handler depends on the order in which loading sets
 * them.
 */
namespace Brivevik.TELIS.Dialogs {
        using Brivevik.TELIS.Konverter.Settings;
        using System;
        using System.ComponentModel;
        using System.Drawing;
        using System.Windows.Forms;

        public class Konverter_DTM_Dialog : Konverter_Dialog {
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
            private CheckBox ckb_FKTOUmwandeln_DTM;
            /// <summary>
            /// Stays null because InitializeComponent adds nothing to it, so Dispose skips it.
            /// </summary>
            private IContainer components = null;
            #region Konstruktor

            public Konverter_DTM_Dialog() {

                Initaliesiere();

            }

            /// <summary>
            /// The base always receives the literal "DTM" as module name, along with the three
            /// paths and the config.
            /// </summary>
            public Konverter_DTM_Dialog(string _strPfad_ELFE, string _strPfad_EDIS, string _strPfad_LOGS, string _str_Modul, GL.GL_Config _GL_Config)
                : base(_strPfad_ELFE, _strPfad_EDIS, _strPfad_LOGS, "DTM", _GL_Config) {

                Initaliesiere();

            }

            /// <summary>
            /// Controls must exist before the translator walks the form, so InitializeComponent
            /// runs first. The field-name dictionary is extended only when a config is present, and
            /// the title is then set from str_Modul.
            /// </summary>
            protected void Initaliesiere() {

                this.InitializeComponent();

                if (GL_Config != null)
                    (new translatorData()).AddFeldNamentoDIC(this.GL_Config.GetComand());

                translator.GetObjectString(this);

                setTitelText(str_Modul);
            }

            #endregion Konstruktor

            #region Methoden

            private void Konverter_DTM_Dialog_Shown(object sender, EventArgs e) {

            }

            protected override void ladeEinstellungen() {
                base.ladeEinstellungen();

                // Every value is read with index 0L. The combo box must already hold the enum
                // values set in the Load handler for this selection to match.
                cmb_Sammelrechnungen.SelectedItem = (GL.enum_Konverter_Sammelrechnung) GL_Config.getVCWert(GL.enum_GLConfig.iSRA_DTM, 0L);
                cbk_Dublikat.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bDuplikat_DTM_Einlesen, 0L);
                cbk_NachDatum.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bAbrechnungszeitraum, 0L);
                // Each case sets cbk_bTeilrabatt before the radio buttons. When it flips to
                // checked, its CheckedChanged handler enables them and picks Netto, and the lines
                // after it override that choice. Example: a stored Fix first checks NET through
                // the handler, then FIX is checked and NET cleared.
                switch ((GL.enum_Konverter_TeilRabatt) GL_Config.getVCWert(GL.enum_GLConfig.iTeilrabatt_DTM, 0L)) {
                    case GL.enum_Konverter_TeilRabatt.Netto:
                        cbk_bTeilrabatt.Checked = true;
                        rb_Rabatt_NET.Checked = true;
                        rb_Rabatt_FIX.Checked = false;
                        rb_Rabatt_VAR.Checked = false;
                        break;
                    case GL.enum_Konverter_TeilRabatt.Fix:
                        cbk_bTeilrabatt.Checked = true;
                        rb_Rabatt_NET.Checked = false;
                        rb_Rabatt_FIX.Checked = true;
                        rb_Rabatt_VAR.Checked = false;
                        break;
                    case GL.enum_Konverter_TeilRabatt.Variable:
                        cbk_bTeilrabatt.Checked = true;
                        rb_Rabatt_NET.Checked = false;
                        rb_Rabatt_FIX.Checked = false;
                        rb_Rabatt_VAR.Checked = true;
                        break;
                    // Any other value, including 0, unchecks everything. If the box was checked
                    // before, the handler also disables the radio buttons.
                    default:
                        cbk_bTeilrabatt.Checked = false;
                        rb_Rabatt_NET.Checked = false;
                        rb_Rabatt_FIX.Checked = false;
                        rb_Rabatt_VAR.Checked = false;
                        break;
                }
                cbk_Kst.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_DTM, 0L);
                cbk_Stam2.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_DTM, 0L);
                cbk_Stam5.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_DTM, 0L);
                ckb_FKTOUmwandeln_DTM.Checked = (bool) GL_Config.getVCWert(GL.enum_GLConfig.bFKTOUmwandelnzuLangen_DTM, 0L);

            }

            protected override void SpeicherEinstellungen() {

                // The selected enum is stored as its int. The flags below are stored as the
                // strings from bool.ToString, such as "True".
                GL_Config.setVCWert(GL.enum_GLConfig.iSRA_DTM, 0L, (int) (GL.enum_Konverter_Sammelrechnung) cmb_Sammelrechnungen.SelectedItem);
                GL_Config.setVCWert(GL.enum_GLConfig.bDuplikat_DTM_Einlesen, 0L, cbk_Dublikat.Checked.ToString());
                GL_Config.setVCWert(GL.enum_GLConfig.bAbrechnungszeitraum, 0L, cbk_NachDatum.Checked.ToString());

                // Codes written are Net 1, Var 2, Fix 3, and 0 when the box is off. If the box is
                // checked but no radio button is, nothing is written and the earlier value
                // remains.
                if (cbk_bTeilrabatt.Checked) {
                    if (rb_Rabatt_NET.Checked)
                        GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_DTM, 0L, 1);
                    if (rb_Rabatt_FIX.Checked)
                        GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_DTM, 0L, 3);
                    if (rb_Rabatt_VAR.Checked)
                        GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_DTM, 0L, 2);
                }
                else
                    GL_Config.setVCWert(GL.enum_GLConfig.iTeilrabatt_DTM, 0L, 0);

                GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeldKST_DTM, 0L, cbk_Kst.Checked.ToString());
                GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld2_DTM, 0L, cbk_Stam2.Checked.ToString());
                GL_Config.setVCWert(GL.enum_GLConfig.bSchreibeStammfeld5_DTM, 0L, cbk_Stam5.Checked.ToString());
                GL_Config.setVCWert(GL.enum_GLConfig.bFKTOUmwandelnzuLangen_DTM, 0L, ckb_FKTOUmwandeln_DTM.Checked.ToString());

                // Signals a completed save to the caller before the form closes.
                this.DialogResult = DialogResult.Yes;

                this.Close();
            }


            private void cmb_Sammelrechnungen_SelectedIndexChanged(object sender, EventArgs e) {

            }



            private void Konverter_DTM_Dialog_Load(object sender, EventArgs e) {

                // Binding first lets ladeEinstellungen select an enum value that is actually in
                // the list.
                cmb_Sammelrechnungen.DataSource = Enum.GetValues(typeof(GL.enum_Konverter_Sammelrechnung));
                ladeEinstellungen();
            }

            private void cbk_Stam2_CheckedChanged(object sender, EventArgs e) {

            }

            private void cbk_Stam5_CheckedChanged(object sender, EventArgs e) {

            }

            /// <summary>
            /// Turning the box on always resets the choice to Netto. Turning it off keeps the
            /// current radio selection, which is then not saved because the box is unchecked.
            /// </summary>
            private void cbk_bTeilrabatt_CheckedChanged(object sender, EventArgs e) {

                if (cbk_bTeilrabatt.Checked) {
                    rb_Rabatt_FIX.Enabled = true;
                    rb_Rabatt_NET.Enabled = true;
                    rb_Rabatt_VAR.Enabled = true;
                    rb_Rabatt_NET.Checked = true;
                }
                else {
                    rb_Rabatt_FIX.Enabled = false;
                    rb_Rabatt_NET.Enabled = false;
                    rb_Rabatt_VAR.Enabled = false;
                }
            }

            #endregion Methoden

            protected override void Dispose(bool disposing) {
                if (disposing && (this.components != null)) {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// The three radio buttons start disabled. Each added control is brought to the front
            /// of the z-order with SetChildIndex(…, 0).
            /// </summary>
            private void InitializeComponent() {
                this.cbk_Dublikat = new System.Windows.Forms.CheckBox();
                this.cmb_Sammelrechnungen = new System.Windows.Forms.ComboBox();
                this.lbl_Sammelrechnungen = new System.Windows.Forms.Label();
                this.cbk_Kst = new System.Windows.Forms.CheckBox();
                this.cbk_Stam2 = new System.Windows.Forms.CheckBox();
                this.cbk_Stam5 = new System.Windows.Forms.CheckBox();
                this.grp_StammdatenAusDemEdifactEinlesen = new System.Windows.Forms.GroupBox();
                this.cbk_NachDatum = new System.Windows.Forms.CheckBox();
                this.grp_Rabatte_nach = new System.Windows.Forms.GroupBox();
                this.rb_Rabatt_FIX = new System.Windows.Forms.RadioButton();
                this.rb_Rabatt_VAR = new System.Windows.Forms.RadioButton();
                this.rb_Rabatt_NET = new System.Windows.Forms.RadioButton();
                this.cbk_bTeilrabatt = new System.Windows.Forms.CheckBox();
                this.ckb_FKTOUmwandeln_DTM = new System.Windows.Forms.CheckBox();
                ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).BeginInit();
                this.grp_StammdatenAusDemEdifactEinlesen.SuspendLayout();
                this.grp_Rabatte_nach.SuspendLayout();
                this.SuspendLayout();
                // 
                // cbk_Dublikat
                // 
                this.cbk_Dublikat.AutoSize = true;
                this.cbk_Dublikat.Location = new System.Drawing.Point(12, 200);
                this.cbk_Dublikat.Name = "cbk_Dublikat";
                this.cbk_Dublikat.Size = new System.Drawing.Size(129, 17);
                this.cbk_Dublikat.TabIndex = 3;
                this.cbk_Dublikat.Text = "LT_Duplikat_einlesen";
                this.cbk_Dublikat.UseVisualStyleBackColor = true;
                // 
                // cmb_Sammelrechnungen
                // 
                this.cmb_Sammelrechnungen.FormattingEnabled = true;
                this.cmb_Sammelrechnungen.Location = new System.Drawing.Point(272, 244);
                this.cmb_Sammelrechnungen.Name = "cmb_Sammelrechnungen";
                this.cmb_Sammelrechnungen.Size = new System.Drawing.Size(174, 21);
                this.cmb_Sammelrechnungen.TabIndex = 4;
                this.cmb_Sammelrechnungen.SelectedIndexChanged += new System.EventHandler(this.cmb_Sammelrechnungen_SelectedIndexChanged);
                // 
                // lbl_Sammelrechnungen
                // 
                this.lbl_Sammelrechnungen.AutoSize = true;
                this.lbl_Sammelrechnungen.Location = new System.Drawing.Point(12, 247);
                this.lbl_Sammelrechnungen.Name = "lbl_Sammelrechnungen";
                this.lbl_Sammelrechnungen.Size = new System.Drawing.Size(156, 13);
                this.lbl_Sammelrechnungen.TabIndex = 5;
                this.lbl_Sammelrechnungen.Text = "LT_Sammelrechnungsübersicht";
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
                this.cbk_NachDatum.Location = new System.Drawing.Point(12, 177);
                this.cbk_NachDatum.Name = "cbk_NachDatum";
                this.cbk_NachDatum.Size = new System.Drawing.Size(306, 17);
                this.cbk_NachDatum.TabIndex = 11;
                this.cbk_NachDatum.Text = "LT_Zuordnung_der_Rechnungen_nach_Rechnungsdatum";
                this.cbk_NachDatum.UseVisualStyleBackColor = true;
                // 
                // grp_Rabatte_nach
                // 
                this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_FIX);
                this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_VAR);
                this.grp_Rabatte_nach.Controls.Add(this.rb_Rabatt_NET);
                this.grp_Rabatte_nach.Location = new System.Drawing.Point(18, 320);
                this.grp_Rabatte_nach.Name = "grp_Rabatte_nach";
                this.grp_Rabatte_nach.Size = new System.Drawing.Size(434, 47);
                this.grp_Rabatte_nach.TabIndex = 16;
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
                // cbk_bTeilrabatt
                // 
                this.cbk_bTeilrabatt.AutoSize = true;
                this.cbk_bTeilrabatt.Location = new System.Drawing.Point(12, 296);
                this.cbk_bTeilrabatt.Name = "cbk_bTeilrabatt";
                this.cbk_bTeilrabatt.Size = new System.Drawing.Size(341, 17);
                this.cbk_bTeilrabatt.TabIndex = 15;
                this.cbk_bTeilrabatt.Text = "LT_Aufteilung_der_Rabatte_auf_Belegsätze_(Telekom_Mobilfunk)";
                this.cbk_bTeilrabatt.UseVisualStyleBackColor = true;
                this.cbk_bTeilrabatt.CheckedChanged += new System.EventHandler(this.cbk_bTeilrabatt_CheckedChanged);
                // 
                // ckb_FKTOUmwandeln_DTM
                // 
                this.ckb_FKTOUmwandeln_DTM.AutoSize = true;
                this.ckb_FKTOUmwandeln_DTM.Location = new System.Drawing.Point(12, 223);
                this.ckb_FKTOUmwandeln_DTM.Name = "ckb_FKTOUmwandeln_DTM";
                this.ckb_FKTOUmwandeln_DTM.Size = new System.Drawing.Size(129, 17);
                this.ckb_FKTOUmwandeln_DTM.TabIndex = 17;
                this.ckb_FKTOUmwandeln_DTM.Text = "LT_Kartennummern_umwandeln_von_12_zu_35_stellig";
                this.ckb_FKTOUmwandeln_DTM.UseVisualStyleBackColor = true;
                // 
                // Konverter_DTM_Dialog
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(464, 602);
                this.Controls.Add(this.ckb_FKTOUmwandeln_DTM);
                this.Controls.Add(this.grp_Rabatte_nach);
                this.Controls.Add(this.cbk_bTeilrabatt);
                this.Controls.Add(this.cbk_NachDatum);
                this.Controls.Add(this.grp_StammdatenAusDemEdifactEinlesen);
                this.Controls.Add(this.lbl_Sammelrechnungen);
                this.Controls.Add(this.cmb_Sammelrechnungen);
                this.Controls.Add(this.cbk_Dublikat);
                this.Name = "Konverter_DTM_Dialog";
                this.Text = "Konverter_DTM_Dialog";
                this.Load += new System.EventHandler(this.Konverter_DTM_Dialog_Load);
                this.Shown += new System.EventHandler(this.Konverter_DTM_Dialog_Shown);
                this.Controls.SetChildIndex(this.btn_Speichern, 0);
                this.Controls.SetChildIndex(this.cbk_Dublikat, 0);
                this.Controls.SetChildIndex(this.cmb_Sammelrechnungen, 0);
                this.Controls.SetChildIndex(this.lbl_Sammelrechnungen, 0);
                this.Controls.SetChildIndex(this.grp_StammdatenAusDemEdifactEinlesen, 0);
                this.Controls.SetChildIndex(this.cbk_NachDatum, 0);
                this.Controls.SetChildIndex(this.cbk_bTeilrabatt, 0);
                this.Controls.SetChildIndex(this.grp_Rabatte_nach, 0);
                this.Controls.SetChildIndex(this.ckb_FKTOUmwandeln_DTM, 0);
                ((System.ComponentModel.ISupportInitialize)(this.nud_AnzahlNachkommastellen)).EndInit();
                this.grp_StammdatenAusDemEdifactEinlesen.ResumeLayout(false);
                this.grp_StammdatenAusDemEdifactEinlesen.PerformLayout();
                this.grp_Rabatte_nach.ResumeLayout(false);
                this.grp_Rabatte_nach.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();

            }
        }
    }
