/*
 * Wraps each drive path string in an object whose Drive property returns it unchanged, so a list
 * of drives can be bound to a data control by property name.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// prinoDor's <typeparamref name="..."> Drives Bind Data.</typeparamref>
    /// </summary>
    public class DrivesBindData
    {
        private string path;

        public DrivesBindData(string path)
        {
            this.path = path;
        }

        public string Drive
        {
            get
            {               
                return path;
            }
        }

        /// <summary>
        /// Builds an array of the same length as drives, with one wrapper per entry in the same
        /// order; an empty input gives an empty array.
        /// </summary>
        public static DrivesBindData[] CreateFromStrings(string[] drives)
        {
            DrivesBindData[] list = new DrivesBindData[drives.Length];
            for (int i = 0; i < drives.Length; i++)
            {
                list[i] = new DrivesBindData(drives[i]);
            }
            return list;
        }
    }
}
