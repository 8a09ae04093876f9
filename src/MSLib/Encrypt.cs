using System;
using System.Security.Cryptography;
using System.Text;

namespace MSLib.Utility
{
    public class Encrypt
    {
        /// <summary>
        /// Encrypts the text for this machine only (Base64 of the protected UTF-8 bytes).
        /// </summary>
        public static string EncryptString(string strSource)
        {
            byte[] aData = ProtectedData.Protect(Encoding.UTF8.GetBytes(strSource ?? ""), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(aData);
        }
    }
}
