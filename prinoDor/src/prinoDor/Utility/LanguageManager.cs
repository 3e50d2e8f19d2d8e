using Telerik.WinControls.UI;

namespace prinoDor.Utility
{
    public static class LanguageManager
    {
        /// <summary>Sets the node's text from the string resource <paramref name="resourceKey"/>; a missing key leaves "" (never null).</summary>
        public static void SetupText(RadTreeNode node, string resourceKey)
        {
            node.Text = SystemInfo.MyResManager.GetString(resourceKey, SystemInfo.MyCulture) ?? string.Empty;
        }
    }
}
