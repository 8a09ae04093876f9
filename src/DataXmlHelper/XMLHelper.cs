using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace DataXmlHelper
{
    /// <summary>
    /// Builds one WXML document: a root element, then nested nodes opened by BeginNode and closed
    /// by EndNode. Attributes go on the node that is open.
    /// </summary>
    public class XMLHelper
    {
        private XmlDocument m_Document;
        private XmlElement m_CurrentNode;

        public XMLHelper(string strRootName)
        {
            m_Document = new XmlDocument();
            m_CurrentNode = m_Document.CreateElement(strRootName);
            m_Document.AppendChild(m_CurrentNode);
        }

        public void BeginNode(string strName)
        {
            XmlElement node = m_Document.CreateElement(strName);
            m_CurrentNode.AppendChild(node);
            m_CurrentNode = node;
        }

        /// <summary>
        /// Closes the open node; at the root it stays on the root.
        /// </summary>
        public void EndNode()
        {
            if (m_CurrentNode.ParentNode is XmlElement)
            {
                m_CurrentNode = (XmlElement)m_CurrentNode.ParentNode;
            }
        }

        /// <summary>
        /// Enums are written as their numbers, bools as 1 or 0, byte arrays as text up to the
        /// first zero byte, null as an empty value.
        /// </summary>
        public void SetAttribute(string strName, object value)
        {
            string strValue;
            if (value == null)
                strValue = "";
            else if (value is Enum)
                strValue = Convert.ToInt64(value).ToString();
            else if (value is bool)
                strValue = (bool)value ? "1" : "0";
            else if (value is byte[])
                strValue = Encoding.ASCII.GetString((byte[])value).TrimEnd('\0');
            else if (value is IFormattable)
                strValue = ((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            else
                strValue = value.ToString();
            m_CurrentNode.SetAttribute(strName, strValue);
        }

        /// <summary>
        /// For free text that may hold any character: control characters that XML cannot carry
        /// are dropped.
        /// </summary>
        public void SetAttributeEx(string strName, string strValue)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in strValue ?? "")
            {
                if (XmlConvert.IsXmlChar(c))
                    sb.Append(c);
            }
            m_CurrentNode.SetAttribute(strName, sb.ToString());
        }

        public byte[] XmlToArray()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(false);
                using (XmlWriter writer = XmlWriter.Create(ms, settings))
                {
                    m_Document.Save(writer);
                }
                return ms.ToArray();
            }
        }

        public void PrintDocument()
        {
            Trace.WriteLine(m_Document.OuterXml);
        }
    }
}
