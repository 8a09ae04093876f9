/*
 * Reads and writes single keys in an INI file by scanning all of its lines on every call, with no
 * caching. Section and key names are compared trimmed and without regard to case. Each read and
 * write locks the IniFile instance, so calls on one instance do not interleave. The lock does not
 * cover other instances or other processes using the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MSLib.MSInfo
{
    /// <summary>
    /// An INI file of sections and key=value lines. A missing file, section or key reads as "".
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// The file may be absent: a read then returns "", and the first write creates it.
        /// </summary>
        private string m_strPath;

        public IniFile(string strPath)
        {
            m_strPath = strPath;
        }

        public string ReadValue(string strSection, string strKey)
        {
            string strCurSection = null;
            // If the file is missing, the read returns "" without taking the lock.
            if (!File.Exists(m_strPath))
                return "";
            lock (this)
            {
                foreach (string strLine in File.ReadAllLines(m_strPath))
                {
                    string strText = strLine.Trim();
                    // A line counts as a section header only when its trimmed text is wrapped in
                    // brackets. Lines before the first header have a null section, and they match
                    // only when strSection is null.
                    if (strText.StartsWith("[") && strText.EndsWith("]"))
                        strCurSection = strText.Substring(1, strText.Length - 2).Trim();
                    else if (string.Equals(strCurSection, strSection, StringComparison.OrdinalIgnoreCase) && strText.Contains("="))
                    {
                        // The line is split at the first '=', so "a=b=c" reads as key "a" with
                        // value "b=c".
                        int nPos = strText.IndexOf('=');
                        if (string.Equals(strText.Substring(0, nPos).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                            return strText.Substring(nPos + 1).Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the key's line, or adds it at the end of its section, or adds the section.
        /// </summary>
        public void WriteValue(string strSection, string strKey, string strValue)
        {
            lock (this)
            {
                // The whole file is read into memory, changed there and written back in full.
                List<string> lstLine = File.Exists(m_strPath) ? new List<string>(File.ReadAllLines(m_strPath)) : new List<string>();
                string strCurSection = null;
                int nSectionEnd = -1;
                for (int i = 0; i < lstLine.Count; i++)
                {
                    string strText = lstLine[i].Trim();
                    if (strText.StartsWith("[") && strText.EndsWith("]"))
                    {
                        strCurSection = strText.Substring(1, strText.Length - 2).Trim();
                        continue;
                    }
                    if (!string.Equals(strCurSection, strSection, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // This tracks the line just after the last non-header line of the matching
                    // section, blank lines included. If the section appears more than once, it
                    // ends after the later occurrence.
                    nSectionEnd = i + 1;
                    int nPos = strText.IndexOf('=');
                    // Requiring nPos > 0 means a line with no '=' or a leading '=' is never taken
                    // as a key.
                    if (nPos > 0 && string.Equals(strText.Substring(0, nPos).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                    {
                        // The line is rebuilt as strKey=strValue, so any spacing the old line had
                        // around '=' is dropped.
                        lstLine[i] = strKey + "=" + strValue;
                        File.WriteAllLines(m_strPath, lstLine);
                        return;
                    }
                }
                // This is reached when the section has no lines under its header, or when the
                // section is absent.
                if (nSectionEnd < 0)
                {
                    int nHeader = lstLine.FindIndex(l => string.Equals(l.Trim(), "[" + strSection + "]", StringComparison.OrdinalIgnoreCase));
                    if (nHeader < 0)
                    {
                        // A missing section is appended at the end of the file, and the key goes
                        // right after its new header.
                        lstLine.Add("[" + strSection + "]");
                        nSectionEnd = lstLine.Count;
                    }
                    else
                    {
                        nSectionEnd = nHeader + 1;
                    }
                }
                // For example, with lines [A], x=1, [B], writing key y=2 to section A sets
                // nSectionEnd to 2. The result is [A], x=1, y=2, [B].
                lstLine.Insert(nSectionEnd, strKey + "=" + strValue);
                File.WriteAllLines(m_strPath, lstLine);
            }
        }
    }
}
