/*
 * Reads version strings from an XML file in the shared program-data folder. Each getter loads the
 * file again on every call, with external resolution turned off, and returns the text of one child
 * of the root version element. A missing element gives an empty string, while a missing or
 * malformed file makes Load throw.
 */
using System;
using update;
using System.Xml;

namespace update
{
    public class TempVersionConfigHelper
    {
        /// <summary>
        /// For example: C:\Users\Public\Documents\QualaRix\Config\tempversion.xml
        /// </summary>
        public readonly static string _versionConfigFilePath = AppConfig.BaseProgramDataDirectory + @"Config\tempversion.xml";

        public static string GetVersionCode()
        {
            String result = String.Empty;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(_versionConfigFilePath);

            // For <version><code>1.2</code></version> this returns "1.2". The path is
            // case-sensitive.
            XmlNode node = doc.SelectSingleNode("/version/code");
            if (node != null)
            {
                result = node.InnerText;
            }

            return result;
        }

        public static String GetProVersionCode() 
        {
            String result = String.Empty;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(_versionConfigFilePath);

            XmlNode node = doc.SelectSingleNode("/version/ProCode");
            if (node != null)
            {
                result = node.InnerText;
            }

            return result;
        }

        
    }
}
