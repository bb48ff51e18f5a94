using System;
using System.IO;
using System.Security.Cryptography;

namespace Brivevik.TELIS.GL
{
    /// <summary>
    /// MD5 einer Datei als Text (für die Duplikatprüfung in RECH_JJJJ_EDI_DATEI_HASH).
    /// </summary>
    public static class FileHash
    {
        public static string Generate(string str_Datei)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(str_Datei))
            {
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", string.Empty);
            }
        }
    }
}
