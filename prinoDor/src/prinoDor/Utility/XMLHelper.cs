using System.Xml;

namespace prinoDor.Utility
{
    /// <summary>Readers of the shipped config XML files; a missing file, node or attribute reads as "".</summary>
    public static class XMLHelper
    {
        /// <summary>Text of the first element named <paramref name="key"/> (any depth) of the file.</summary>
        public static string ReadDefaultLanguage(string xmlPath, string key)
        {
            XmlNode node = SelectNode(xmlPath, "//" + key);
            return node == null ? string.Empty : node.InnerText.Trim();
        }

        /// <summary>Attribute <paramref name="attributeName"/> of the WhatsNew element.</summary>
        public static string ReadWhatsNew(string xmlPath, string attributeName)
        {
            XmlNode node = SelectNode(xmlPath, "//WhatsNew");
            if (node == null || node.Attributes[attributeName] == null)
                return string.Empty;
            return node.Attributes[attributeName].Value;
        }

        /// <summary>FolderFullPath (relative to the program folder, e.g. "\..\Photos") of the tree XML node with that ModuleName.</summary>
        public static string GetFolderFullPathByModuleName(string moduleName)
        {
            XmlNode node = SelectNode(Constants.strTreeManagerFullPath, "//*[@ModuleName='" + moduleName + "' and @FolderFullPath]");
            return node == null ? string.Empty : node.Attributes["FolderFullPath"].Value;
        }

        /// <summary>
        /// Held while the app config is loaded or saved: the banner download handlers save it on other
        /// threads, and a load and a save of one file at the same time fail (sharing violation).
        /// </summary>
        public static readonly object ConfigLock = new object();

        private static XmlNode SelectNode(string xmlPath, string xpath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                lock (ConfigLock)
                    doc.Load(xmlPath);
                return doc.SelectSingleNode(xpath);
            }
            catch
            {
                return null;
            }
        }
    }
}
