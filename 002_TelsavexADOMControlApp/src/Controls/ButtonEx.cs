using System.Windows.Forms;

namespace Telsavex.Adom.ControlApp.Controls
{
    public class ButtonEx : Button
    {
    }
}
