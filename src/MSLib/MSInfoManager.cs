using System;
using System.IO;

namespace MSLib.MSInfo
{
    /// <summary>
    /// The master server's settings, MSInfo.ini in the program's base directory.
    /// </summary>
    public class MSInfoManager
    {
        public static readonly string CommonSession = "Common";
        public static readonly string SSLCertPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MasterSSL.pfx");
        public static readonly string NewSSLCertPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NewMasterSSL.pfx");

        private static IniFile m_IniFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MSInfo.ini"));

        public static string IniReadValue(string strSection, string strKey)
        {
            return m_IniFile.ReadValue(strSection, strKey);
        }

        public static void IniWriteValue(string strSection, string strKey, string strValue)
        {
            m_IniFile.WriteValue(strSection, strKey, strValue);
        }
    }

    /// <summary>
    /// The client-side settings, ClientInfo.ini in the program's base directory; it holds the
    /// media gateway's OID.
    /// </summary>
    public class ClientInfoManager
    {
        public static readonly string MediaGatewaySession = "MediaGateway";

        private static IniFile m_IniFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientInfo.ini"));

        public static string IniReadValue(string strSection, string strKey)
        {
            return m_IniFile.ReadValue(strSection, strKey);
        }
    }
}
