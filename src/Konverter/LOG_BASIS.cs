/*
 * Writes timestamped messages to a log file opened in append mode and, while a debugger is
 * attached, also echoes them to the console. The second Log overload takes a log level that
 * decides whether a message is dropped, written with or without a timestamp, or sent only to the
 * console. The writer must be opened through init before any logging, and Close flushes and
 * releases it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Brivevik.TELIS.Konverter
{
    public class LOG_BASIS
    {
        // Das Logfile
        protected String sLogDatei;

        // Das Streamobjekt für den ausgebenden Stream
        protected StreamWriter fLogDatei;

        /// <summary>
        /// Leaves the writer unset, so init must run with sLogDatei set before any Log call.
        /// </summary>
        public LOG_BASIS()
        {
        }

        public LOG_BASIS(String _sLogDatei)
        {
            this.sLogDatei = _sLogDatei;
            init();
        }

        protected void init()
        {
            // The second argument true appends to an existing file instead of overwriting it.
            this.fLogDatei = new StreamWriter(this.sLogDatei, true);
            this.fLogDatei.AutoFlush = true;
        }

        // Füge eine Leerzeile ein
        public void LeereLogZeile()
        {
            this.fLogDatei.WriteLine(string.Empty);
        }

        public void Log(String _strMeldung)
        {
            // Im immer gültigen Logfile
            this.fLogDatei.WriteLine(System.DateTime.Now.ToString() + " " + _strMeldung);
            this.fLogDatei.Flush();

            if (Debugger.IsAttached)
            {
                // Only messages starting with the exact prefix "ERROR" turn red, and the colour is
                // reset after every line.
                if (_strMeldung.StartsWith("ERROR"))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                }
                Console.WriteLine(_strMeldung);
                Console.ResetColor();
            }
        }

        public void Log(String _strMeldung, enum_State_LOG _iState)
        {
            switch (_iState)
            {
                // Nur Fehlermeldungen
                case enum_State_LOG.Reduziert:
                    // Reduziert keeps only ERROR-prefixed messages, which then also take the
                    // debugger console path of Log.
                    if (_strMeldung.StartsWith("ERROR"))
                    {
                        Log(_strMeldung);
                    }
                    break;
                // Normal, Meldungen ins betreffende Log 
                case enum_State_LOG.Normal:
                    Log(_strMeldung);
                    break;
                // Detail writes the same timestamped line as Log but never echoes it to the
                // console.
                case enum_State_LOG.Detail:
                    // Im immer gültigen Logfile
                    this.fLogDatei.WriteLine(System.DateTime.Now.ToString() + " " + _strMeldung);
                    this.fLogDatei.Flush();
                    break;
                // Debug: Kontrollausgabe in die Console
                case enum_State_LOG.Debug:
                    Console.WriteLine(_strMeldung);
                    break;
                // Test writes the bare message without a timestamp, and only while a debugger is
                // attached. A level matching no case writes nothing.
                case enum_State_LOG.Test:
                    if (Debugger.IsAttached)
                    {
                        this.fLogDatei.WriteLine(_strMeldung);
                        this.fLogDatei.Flush();
                    }
                    break;
            }

        }

        public void Close()
        {
            this.fLogDatei.Flush();
            this.fLogDatei.Close();
        }

    }
}
