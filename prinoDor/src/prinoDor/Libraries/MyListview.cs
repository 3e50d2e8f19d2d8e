using System.Windows.Forms;

namespace prinoDor.Libraries
{
    /// <summary>The list control of the thumbnail views.</summary>
    public class MyListview : ListView
    {
    }
}
