using System.Windows.Forms;

namespace Telsavex.Adom.ControlApp.Forms
{
    /// <summary>
    /// The base of the Control App's windows
    /// </summary>
    public class AdomForm : Form
    {
        public AdomForm()
        {
            Icon = Properties.Resources.AdomIcon;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
