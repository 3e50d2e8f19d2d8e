/*
 * Reads the list of downloaded apps that ships with the program (Config/DownloadManager.xml:
 * <DownloadManager><App AppID=".." AppName=".."/>...</DownloadManager>), and the small record a
 * web download carries as its user token.
 */
using System.Xml;
using prinoDor.Utility;

namespace prinoDor.prinoDorBLL
{
    public class DownloadManagerXMLManager
    {
        private string strXmlPath = Constants.strConfigFullPath + "DownloadManager.xml";

        /// <summary>The App node whose AppName is the given name; null when none is listed or the file cannot be read.</summary>
        public XmlNode GetAppNodeByAppName(string strAppName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strXmlPath);
                foreach (XmlNode node in xmlDoc.DocumentElement.SelectNodes("App"))
                {
                    if (node.Attributes["AppName"] != null && node.Attributes["AppName"].Value == strAppName)
                        return node;
                }
            }
            catch { }
            return null;
        }
    }

    public class DownloadFileInfo
    {
        public string FilePath;
        public string FileUrl;
        public string FileName;
        public int Id;

        public DownloadFileInfo(string filePath, string fileUrl, string fileName, int id)
        {
            FilePath = filePath;
            FileUrl = fileUrl;
            FileName = fileName;
            Id = id;
        }
    }
}
