/*
 * Holds the title, text, icon and optional click callback for one tooltip balloon; the shorter
 * constructors chain to the full one, with the icon defaulting to Info and the callback to null.
 */
using System;
using System.Windows.Forms;

namespace Telsavex.Adom.ControlApp.Controls
{
    [Serializable]
    public class ToolTipMessage
    {

        public string message;
        public string title;
        public ToolTipIcon icon;
        public delegate void ClickHandler();
        /// <summary>
        /// Null when built through either shorter constructor, so it may be unset when the tooltip
        /// is clicked.
        /// </summary>
        public ClickHandler ToolTipClickHandler;


        public ToolTipMessage(string title, string message, ToolTipIcon icon, ClickHandler toolTipOnClickHandler)
        {
            this.message = message;
            this.title = title;
            this.icon = icon;
            ToolTipClickHandler = toolTipOnClickHandler;
        }

        public ToolTipMessage(string title, string message, ToolTipIcon icon)
            : this(title, message, icon, null)
        {
        }

        public ToolTipMessage(string title, string message)
            : this(title, message, ToolTipIcon.Info, null)
        {
        }
    }
}
