/*
 * Opens the converters' settings dialogs through KonfiguriereKonverter, as Main does, and drives
 * them from a Forms timer, because the call returns only once the dialog has closed. Oeffne checks
 * title, logo, path, decimal places and untranslated texts, runs the test's action inside the
 * dialog and rethrows any failure afterwards. The other tests check that saved values reach
 * GL_Config and show again on the next opening. They also cover how GL_Config creates and updates
 * rows, the run's status window and the translator's fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Brivevik.TELIS;
using Brivevik.TELIS.Dialogs;
using Brivevik.TELIS.GL;
using Brivevik.TELIS.Konverter.Settings;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace TEL_Konverter.Tests
{
    /// <summary>
    /// Einstellungsdialoge, so geöffnet wie Main nach "Einstellungen öffnen?" = Ja, und die Regeln
    /// von GL_Config und translator, auf denen sie stehen.
    /// </summary>
    public class DialogeTests
    {
        /// <summary>
        /// Each call builds a new GL_Config on its own connection, so a read shows what was stored,
        /// not what one instance remembers.
        /// </summary>
        static GL_Config NeueConfig() => new GL_Config(new GL_Connection(false).Connection, false);

        /// <summary>
        /// Searches all nested controls; a missing name throws IndexOutOfRangeException and fails
        /// the test.
        /// </summary>
        static T Feld<T>(Form f, string strName) where T : Control => (T)f.Controls.Find(strName, true)[0];

        /// <summary>
        /// Ruft KonfiguriereKonverter des Moduls auf; ein Timer auf diesem Thread findet den
        /// offenen Dialog, prüft Titel, Logo, Pfade und Texte und führt aktion darin aus.
        /// </summary>
        static DialogResult Oeffne(Testumgebung u, string strModul, Action<Form> aktion)
        {
            var k = u.Baue(strModul, out bool csv);
            Exception fehler = null;
            bool bo_Gefunden = false;
            DialogResult erg;
            // The Forms timer ticks on this thread while KonfiguriereKonverter pumps the dialog's
            // messages; 300 ms gives the dialog time to become visible.
            using (Timer t = new Timer { Interval = 300 })
            {
                t.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Only the first visible Konverter_Dialog is checked, and bo_Gefunden
                        // keeps later ticks out.
                        if (!(f is Konverter_Dialog) || !f.Visible || bo_Gefunden) continue;
                        bo_Gefunden = true;
                        t.Stop();
                        // An exception thrown in a Tick handler would not reach the test, so it is
                        // kept in fehler and rethrown once the call has returned.
                        try
                        {
                            Assert.Equal(strModul + " [TEST]", Feld<Label>(f, "lbl_DialogTitel").Text);
                            Assert.NotNull(Feld<Panel>(f, "panel1").BackgroundImage);
                            Assert.Equal(TELIS.strPfad_ELFE, Feld<TextBox>(f, "txt_Pfad_ELFE").Text);
                            // The pattern in the loop below rejects texts that start with
                            // whitespace or contain LT_, LTF_, TT_, <@ or an upper-case STAM or
                            // KST word. For example it rejects " Gibt es nicht", the fallback for
                            // an unknown key.
                            Assert.Equal(2m, Feld<NumericUpDown>(f, "nud_AnzahlNachkommastellen").Value);
                            // Kein Schlüssel, kein Ersatztext (führendes Leerzeichen, Feldname in Großbuchstaben).
                            foreach (string strText in Texte(f))
                                Assert.DoesNotMatch(new Regex(@"^\s|LTF?_|TT_|<@|\b(STAM|KST)\w*\b"), strText);
                            aktion(f);
                        }
                        catch (Exception ex) { fehler = ex; }
                        // Closes the dialog if the action or a failed assertion left it open, so
                        // KonfiguriereKonverter can return.
                        if (f.Visible) f.Close();
                    }
                };
                t.Start();
                erg = u.MitMeldungen(() => k.KonfiguriereKonverter(strModul + " [TEST]"));
            }
            if (fehler != null) throw new Exception("Im Dialog " + strModul, fehler);
            Assert.True(bo_Gefunden, "kein Dialog für " + strModul);
            return erg;
        }

        static IEnumerable<string> Texte(Control c)
        {
            foreach (Control k in c.Controls)
            {
                // Input controls hold values such as paths, not labels; an invisible control is
                // skipped together with its children.
                if (!k.Visible || k is TextBox || k is ComboBox || k is NumericUpDown) continue;
                if (!string.IsNullOrEmpty(k.Text)) yield return k.Text;
                foreach (string s in Texte(k)) yield return s;
            }
        }

        /// <summary>
        /// Unboxes the selected combo item as int, so the items must be ints, and a missing
        /// selection throws.
        /// </summary>
        static object Wert(Control c) => c is CheckBox cb ? (object)cb.Checked : (int)((ComboBox)c).SelectedItem;

        /// <summary>Schaltet ein Kontrollkästchen um oder wählt den nächsten Eintrag; gibt den neuen Wert.</summary>
        static object Aendere(Control c)
        {
            if (c is CheckBox cb) { cb.Checked = !cb.Checked; return cb.Checked; }
            ComboBox cmb = (ComboBox)c;
            // Wraps to the first item after the last one, for example index 2 of 3 becomes 0. With
            // a single item the value stays the same, and the NotEqual check fails.
            cmb.SelectedIndex = (cmb.SelectedIndex + 1) % cmb.Items.Count;
            return (int)cmb.SelectedItem;
        }

        static object Lies(GL_Config c, enum_GLConfig e)
        {
            object o = c.getVCWert(e, 0);
            // Non-bool values are unboxed to int, so Assert.Equal compares the same boxed types
            // that Wert returns.
            return o is bool ? o : (object)(int)o;
        }

        [Theory]
        [InlineData("MDV", "cbk_Stam5", enum_GLConfig.bSchreibeStammfeld5_MDV)]
        [InlineData("DTM", "cmb_Sammelrechnungen", enum_GLConfig.iSRA_DTM)]
        [InlineData("DTK", "cbk_Stam9", enum_GLConfig.bSchreibeStammfeld9_DTF)]
        [InlineData("BTC", "cbk_Stam10", enum_GLConfig.bSchreibeStammfeld10_DTF)]
        [InlineData("ARC", "cbk_Stam5", enum_GLConfig.bSchreibeStammfeld5_ARC)]
        [InlineData("MMO", "cmb_Sammelrechnungen", enum_GLConfig.iSRA_MMO)]
        [InlineData("VST", "cbk_NachDatum", enum_GLConfig.bRzD_VST)]
        [InlineData("VST_EVN", "cbk_Stam5", enum_GLConfig.bSchreibeStammfeld5_DTF)]
        [InlineData("TWO", "cbk_Stam9", enum_GLConfig.bSchreibeStammfeld9_TWO)]
        [InlineData("TMX", "cbk_NachDatum", enum_GLConfig.bAbrechnungszeitraum_TMX)]
        public void Dialog_SpeichertWert_DerBeimNaechstenStartGilt(string strModul, string strControl, enum_GLConfig eintrag)
        {
            // alt is read before the dialog opens and written back in finally, so the shared
            // setting survives a failing test.
            object alt = Lies(NeueConfig(), eintrag), neu = null;
            try
            {
                using (var u = new Testumgebung())
                {
                    DialogResult erg = Oeffne(u, strModul, f =>
                    {
                        Assert.Equal(alt, Wert(Feld<Control>(f, strControl)));
                        neu = Aendere(Feld<Control>(f, strControl));
                        Feld<Button>(f, "btn_Speichern").PerformClick();
                    });
                    Assert.Equal(DialogResult.Yes, erg);
                    Assert.NotEqual(alt, neu);
                    Assert.Equal(neu, Lies(NeueConfig(), eintrag));
                    // Nächster Start: der Dialog zeigt den gespeicherten Wert.
                    Oeffne(u, strModul, f => Assert.Equal(neu, Wert(Feld<Control>(f, strControl))));
                    Assert.Empty(u.Meldungen);
                }
            }
            finally
            {
                NeueConfig().setVCWert(eintrag, 0, alt);
            }
            // This line is reached only without an exception, and it checks that the restore took
            // effect.
            Assert.Equal(alt, Lies(NeueConfig(), eintrag));
        }

        [Theory]
        [InlineData("EE")]
        [InlineData("HELI")]
        public void DialogOhneEinstellungen_SpeichernSchliesst(string strModul)
        {
            using (var u = new Testumgebung())
            {
                Assert.Equal(DialogResult.Yes, Oeffne(u, strModul, f => Feld<Button>(f, "btn_Speichern").PerformClick()));
                Assert.Empty(u.Meldungen);
            }
        }

        [Fact]
        public void KonverterOhneDialog_KilZeigtMeldung_AndereOeffnenNichts()
        {
            using (var u = new Testumgebung())
            {
                u.MitMeldungen(() => u.Baue("KIL", out bool csv).KonfiguriereKonverter("KIL"));
                Assert.Contains(u.Meldungen, m => m.Contains("Konverter Kiel"));
                foreach (string m in new[] { "ETM", "EVA", "ERC", "MMO_EVN", "AAL", "SYS", "DAT", "TXT" })
                {
                    // Modules without settings return DialogResult.None and leave no form open.
                    Assert.Equal(DialogResult.None, u.Baue(m, out bool csv).KonfiguriereKonverter(m));
                    Assert.Empty(Application.OpenForms);
                }
            }
        }

        [Fact]
        public void Statusfenster_ZeigtDateizahl_UndSchliesstAmEnde()
        {
            using (var u = new Testumgebung())
            {
                var k = u.Verarbeite("MDV");
                // Reads the private fields by name through reflection; if a field is renamed,
                // GetField returns null and GetValue throws.
                var status = (Status)typeof(Brivevik.TELIS.Konverter.Konverter).GetField("Status", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(k);
                Assert.Equal("0", ((Label)typeof(Status).GetField("lbl_MaxDateien", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(status)).Text);
                Assert.Equal("MDV [TEST]", status.Text);
                Assert.True(status.IsDisposed);
                Assert.DoesNotContain(status, Application.OpenForms.Cast<Form>());
            }
        }

        [Fact]
        public void GLConfig_TypNachErstemBuchstaben_Vorgaben_UndAktualisierung()
        {
            // Eigener Mandant, den kein Konverter liest (Konverter lesen Mandant 0).
            long m = 900000000 + new Random().Next(1000000);
            // m lies between 900000000 and 900999999, and the finally block deletes every
            // GL_CONFIG row for it.
            try
            {
                GL_Config c = NeueConfig();
                // Unset entries come back as defaults whose type follows the first letter of the
                // name: i gives int 0, b gives false, d gives the current time.
                Assert.Equal(0, c.getVCWert(enum_GLConfig.iSRA_DTM, m));
                Assert.Equal(false, c.getVCWert(enum_GLConfig.bRzD_VST, m));
                Assert.True(Math.Abs(((DateTime)c.getVCWert(enum_GLConfig.dDBVersionsDatum, m) - DateTime.Now).TotalMinutes) < 1);

                c.setVCWert(enum_GLConfig.iSRA_DTM, m, 2);
                // Dieselbe Instanz liest den neuen Wert; ein zweites Setzen legt keine zweite Zeile an.
                Assert.Equal(2, c.getVCWert(enum_GLConfig.iSRA_DTM, m));
                // Setting the same value again must update the existing row, not insert a second
                // one.
                c.setVCWert(enum_GLConfig.iSRA_DTM, m, 2);
                Assert.Equal(1, Convert.ToInt32(Testumgebung.Abfrage("SELECT COUNT(*) FROM GL_CONFIG WHERE MANDANT_ID = @p0 AND BI_EINTRAG = @p1", m, (long)enum_GLConfig.iSRA_DTM).Rows[0][0]));
                c.setVCWert(enum_GLConfig.bRzD_VST, m, true);
                c.setVCWert(enum_GLConfig.dDBVersionsDatum, m, new DateTime(2025, 11, 30));
                c = NeueConfig();
                Assert.Equal(2, c.getVCWert(enum_GLConfig.iSRA_DTM, m));
                Assert.Equal(true, c.getVCWert(enum_GLConfig.bRzD_VST, m));
                Assert.Equal(new DateTime(2025, 11, 30), c.getVCWert(enum_GLConfig.dDBVersionsDatum, m));

                // Vorhandene Zeile wird geändert, nicht verdoppelt.
                c.setVCWert(enum_GLConfig.iSRA_DTM, m, 1);
                Assert.Equal(1, NeueConfig().getVCWert(enum_GLConfig.iSRA_DTM, m));
                Assert.Equal(1, Convert.ToInt32(Testumgebung.Abfrage("SELECT COUNT(*) FROM GL_CONFIG WHERE MANDANT_ID = @p0 AND BI_EINTRAG = @p1", m, (long)enum_GLConfig.iSRA_DTM).Rows[0][0]));
            }
            finally
            {
                // Cleanup uses its own Firebird connection, independent of GL_Config, so it runs
                // even if GL_Config failed above.
                using (var con = new FbConnection("User=TELIS;Password=" + Testumgebung.Passwort + ";Database=TELIS;DataSource=127.0.0.1;Port=3050;Charset=WIN1252"))
                using (var cmd = new FbCommand("DELETE FROM GL_CONFIG WHERE MANDANT_ID = @p0", con))
                {
                    cmd.Parameters.AddWithValue("@p0", m);
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void Translator_LT_LTF_UndUnbekannteSchluessel()
        {
            // translatorData keeps one static dictionary per language, so field names added
            // through this unused instance remain in it.
            new translatorData().AddFeldNamentoDIC(NeueConfig().GetComand());
            Assert.Equal("Speichern", translator.GetString("LT_Speichern"));
            // LTF_: der Platzhalter bekommt den Feldnamen aus STAM_FELD_NAMEN.
            string strName = Testumgebung.Abfrage("SELECT VC_NAME FROM STAM_FELD_NAMEN WHERE CH_FELD = 'STAM5'").Rows[0][0].ToString();
            Assert.Equal(strName + " schreiben", translator.GetString("LTF_Stam5"));
            // For an unknown LT_ key the prefix is dropped and underscores become spaces, which
            // leaves a leading space.
            Assert.Equal(" Gibt es nicht", translator.GetString("LT_Gibt_es_nicht"));
            // A text without a known prefix is returned unchanged.
            Assert.Equal("Ohne Schlüssel", translator.GetString("Ohne Schlüssel"));
        }
    }
}
