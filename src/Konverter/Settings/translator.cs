/*
 * Replaces key-style texts on a WinForms control tree with translations from
 * Translator.dic_translation. GetObjectString walks the tree recursively. Containers pass each
 * child back into it, while text-bearing controls and tool strip and menu items send their Text to
 * GetString. For tab pages, tool strip buttons and most menu items it also derives a tooltip key
 * by replacing the first two characters with "TT". GetString is the single lookup point, can be
 * called on its own for any string, and returns texts that are not keys unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using static Brivevik.TELIS.Dialogs.Basis_Dialog;

namespace Brivevik.TELIS.Konverter.Settings
{
    /// <summary>
    /// Übersetzt die Texte von Steuerelementen.
    /// </summary>
    public class translator
    {
        /// <summary>
        /// The checks are independent ifs over a class hierarchy, so several can match one control.
        /// A TabPage is also a Panel, so its text is translated in the TabPage branch and its
        /// children are visited by the Panel branch.
        /// </summary>
        public static void GetObjectString(Control control)
        {
            if (control is TabControl)
            {
                // Tab pages are reached through this loop, and each page is then both retitled and
                // searched for children.
                foreach (Control childCtrl in control.Controls)
                {
                    GetObjectString(childCtrl as Control);
                }
            }
            if (control is TabPage)
            {
                string text = (control as TabPage).Text;
                (control as TabPage).Text = GetString(text);
                // The tooltip key is the original key with its first two characters replaced by
                // "TT", so "LT_OPEN" becomes "TT_OPEN". The untranslated text read above is used,
                // not the Text just assigned.
                text = text.Remove(0, 2);
                text = text.Insert(0, "TT");
                (control as TabPage).ToolTipText = GetString(text);
            }
            if (control is Label)
            {
                // Empty labels are skipped. CheckBox, RadioButton and Button texts below go to
                // GetString even when empty, and GetString returns empty or null text as it is.
                if (!String.IsNullOrEmpty((control as Label).Text))
                {
                    (control as Label).Text = GetString((control as Label).Text);
                }
            }

            if (control is CheckBox)
            {
                (control as CheckBox).Text = GetString((control as CheckBox).Text);
            }
            if (control is RadioButton)
            {
                (control as RadioButton).Text = GetString((control as RadioButton).Text);
            }
            if (control is Button)
            {
                (control as Button).Text = GetString((control as Button).Text);
            }


            // Forms, panels, user controls, flow panels and group boxes only pass their children
            // on to this method.
            if (control is Form)
            {
                foreach (Control childCtrl in control.Controls)
                {
                    GetObjectString(childCtrl);
                }
            }
            // FlowLayoutPanel derives from Panel, so it is excluded here and handled by its own
            // branch below. Without the exclusion its children would be visited twice.
            if (control is Panel && !(control is FlowLayoutPanel))
            {
                foreach (Control childCtrl in (control as Panel).Controls)
                {
                    GetObjectString(childCtrl);
                }
            }
            if (control is UserControl)
            {
                foreach (Control childCtrl in (control as UserControl).Controls)
                {
                    GetObjectString(childCtrl);
                }
            }
            if (control is FlowLayoutPanel)
            {
                foreach (Control childCtrl in (control as FlowLayoutPanel).Controls)
                {
                    GetObjectString(childCtrl);
                }
            }
            // MenuStrip and ContextMenuStrip also derive from ToolStrip and pass through this
            // loop. Their ToolStripMenuItem entries match neither type here and are handled by the
            // branches further down.
            if (control is ToolStrip)
            {
                foreach (Object toolitem in (control as ToolStrip).Items)
                {
                    if (toolitem is ToolStripButton)
                    {
                        string text = (toolitem as ToolStripButton).Text;
                        // Only button texts longer than two characters are translated and given a
                        // tooltip key.
                        if (!String.IsNullOrEmpty(text) && text.Length > 2)
                        {
                            (toolitem as ToolStripButton).Text = GetString(text);
                            text = text.Remove(0, 2);
                            text = text.Insert(0, "TT");
                            (toolitem as ToolStripButton).ToolTipText = GetString(text);
                        }
                    }
                    if (toolitem is ToolStripLabel)
                    {
                        if (!String.IsNullOrEmpty((toolitem as ToolStripLabel).Text))
                        {
                            (toolitem as ToolStripLabel).Text = GetString((toolitem as ToolStripLabel).Text);
                        }
                    }
                }
            }
            // The group box caption is translated first, then each child control.
            if (control is GroupBox)
            {
                (control as GroupBox).Text = GetString((control as GroupBox).Text);
                foreach (Control childCtrl in (control as GroupBox).Controls)
                {
                    GetObjectString(childCtrl);
                }
            }
            // Only the direct items of the context menu are translated; their drop-down items are
            // not visited.
            if (control is ContextMenuStrip)
            {
                foreach (Object menuItem in (control as ContextMenuStrip).Items)
                {
                    if (menuItem is ToolStripMenuItem)
                    {
                        // text keeps the untranslated key, so the tooltip key derived below comes
                        // from the key and not from the translation.
                        string text = (menuItem as ToolStripMenuItem).Text;
                        (menuItem as ToolStripMenuItem).Text = GetString(text);
                        // Menu texts with fewer than 2 characters get no tooltip.
                        if (text != null && text.Length >= 2)
                        {
                            text = text.Remove(0, 2);
                            text = text.Insert(0, "TT");
                            (menuItem as ToolStripMenuItem).ToolTipText = GetString(text);
                        }
                    }
                }
            }
            // Top-level menu items get only a translated Text and no tooltip. Their drop-down
            // items, and one level below those, are translated with tooltips; items nested deeper
            // are not visited.
            if (control is MenuStrip)
            {
                foreach (Object menuItem in (control as MenuStrip).Items)
                {
                    if (menuItem is ToolStripMenuItem)
                    {
                        (menuItem as ToolStripMenuItem).Text = GetString((menuItem as ToolStripMenuItem).Text);
                        foreach (Object subMenuItem in (menuItem as ToolStripMenuItem).DropDownItems)
                        {
                            if (subMenuItem is ToolStripMenuItem)
                            {
                                #region Sonderfall Leereintrag
                                string text = (subMenuItem as ToolStripMenuItem).Text;
                                // An empty submenu text is treated as the key "LT_EMPTY", so it
                                // gets that translation and the tooltip key "TT_EMPTY".
                                if (text.Length == 0) { text = "LT_EMPTY"; }
                                #endregion
                                (subMenuItem as ToolStripMenuItem).Text = GetString(text);
                                text = text.Remove(0, 2);
                                text = text.Insert(0, "TT");
                                (subMenuItem as ToolStripMenuItem).ToolTipText = GetString(text);
                                foreach (Object dropDown in (subMenuItem as ToolStripMenuItem).DropDownItems)
                                {
                                    if (dropDown is ToolStripMenuItem)
                                    {
                                        string _text = (dropDown as ToolStripMenuItem).Text;
                                        // Same empty-text and tooltip handling as for the level
                                        // above.
                                        if (_text.Length == 0) { _text = "LT_EMPTY"; }
                                        (dropDown as ToolStripMenuItem).Text = GetString(_text);
                                        _text = _text.Remove(0, 2);
                                        _text = _text.Insert(0, "TT");
                                        (dropDown as ToolStripMenuItem).ToolTipText = GetString(_text);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the translation for a key longer than three characters that starts with "LT_",
        /// "TT_" or "LTF_". Any other input, including null, comes back unchanged. A key missing
        /// from the dictionary yields a readable fallback instead of the key itself.
        /// </summary>
        public static string GetString(string strSource)
        {
            string strResult = string.Empty;
            try
            {
                // Requiring more than three characters keeps Substring(0, 4) below from throwing.
                if ((strSource != null) && (strSource.Length > 3))
                {
                    // Contains on a three- or four-character prefix matches only when the string
                    // starts with exactly that prefix.
                    if (strSource.Substring(0, 3).Contains("LT_") || strSource.Substring(0, 3).Contains("TT_") || strSource.Substring(0, 4).Contains("LTF_"))
                    {
                        // The fallback for a missing key drops two characters and turns
                        // underscores into spaces. For example, "LT_SAVE_FILE" gives " SAVE FILE"
                        // and "LTF_X" gives "F X".
                        strResult = strSource.Substring(2).Replace("_", " ");
                        if (Translator.dic_translation.ContainsKey(strSource))
                        {
                            strResult = Translator.dic_translation[strSource];
                            // LTF_ translations carry a placeholder <@name@>. The text between the
                            // first "<@" and the first "@>" is looked up again as "LT_" plus its
                            // upper-case form. For "Datei <@pfad@> fehlt" the key "LT_PFAD" is
                            // used, and if that key is missing the placeholder becomes "PFAD".
                            // Only the first placeholder name is resolved, though every identical
                            // occurrence of it is replaced.
                            if (strSource.Substring(0, 4).Contains("LTF_"))
                            {
                                string innerString = strResult.Substring(strResult.IndexOf("<@") + 2, strResult.IndexOf("@>") - strResult.IndexOf("<@") - 2);

                                if (Translator.dic_translation.ContainsKey("LT_" + innerString.ToUpper()))
                                    strResult = strResult.Replace("<@" + innerString + "@>", Translator.dic_translation["LT_" + innerString.ToUpper()]);
                                else
                                    strResult = strResult.Replace("<@" + innerString + "@>", innerString.ToUpper());
                            }
                        }
                        else
                        {
                            // Only while a debugger is attached, each missing key is appended as
                            // "key=fallback" to a CSV file at a fixed path. Errors while writing
                            // are shown in a message box, and the fallback is still returned.
                            if (Debugger.IsAttached)
                            {
                                try
                                {
                                    string path = "C:\\Quelle\\TELIS\\TELIS\\TEL_Konverter_Dev\\TEL_Konverter\\bin\\Debug\\TranslationStrings.csv";
                                    System.IO.StreamWriter file = new System.IO.StreamWriter(path, true);
                                    file.WriteLine(strSource + "=" + strResult);
                                    file.Flush();
                                    file.Close();
                                }
                                catch (Exception exp)
                                {
                                    MessageBox.Show(exp.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        strResult = strSource;
                    }
                }
                else
                {
                    strResult = strSource;
                }
            }
            catch (Exception exp)
            {
                // Any other exception is shown to the user, and the method returns whatever
                // strResult held at that point: the empty string, or a fallback or translation
                // already assigned.
                MessageBox.Show(exp.Message, "translator GetString()", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return strResult;
        }
    }
}
