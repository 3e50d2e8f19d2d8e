// Stand-in for the Telerik.WinControls library (Telerik RadControls for WinForms), which no registry serves:
// theme sources, the theme manager and ElementVisibility, plus the namespaces the project's files import.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }

    public class ThemeSource
    {
        public string ThemeLocation { get; set; }
    }

    public class RadThemeManager
    {
        public List<ThemeSource> LoadedThemes { get; } = new List<ThemeSource>();
    }

    /// <summary>The root element of a Rad control; its ForeColor is the control's.</summary>
    public class RootRadElement
    {
        private readonly Control owner;
        internal RootRadElement(Control owner) { this.owner = owner; }
        public System.Drawing.Color ForeColor { get { return owner.ForeColor; } set { owner.ForeColor = value; } }
    }
}

namespace Telerik.WinControls.Themes
{
    public class Office2007BlackTheme : System.ComponentModel.Component { }
}

// Namespaces that the project's files import but take nothing from.
namespace Telerik.WinControls.Layouts { internal class Marker { } }
namespace Telerik.WinControls.Data { internal class Marker { } }
namespace Telerik.WinControls.Primitives { internal class Marker { } }
namespace Telerik.WinControls.Styles { internal class Marker { } }
namespace Telerik.WinControls.UI.Data { internal class Marker { } }
namespace Telerik.WinControls.RenderOptimization { internal class Marker { } }
namespace Telerik.WinControls.Paint { internal class Marker { } }
namespace Telerik.WinControls.GridView { internal class Marker { } }
namespace Telerik.WinControls.Themes.Design { internal class Marker { } }
