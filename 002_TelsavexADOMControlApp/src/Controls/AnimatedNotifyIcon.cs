using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Telsavex.Adom.ControlApp.Controls
{
    /// <summary>
    /// NotifyIcon using animated GIF image.
    /// </summary>
    public class AnimatedNotifyIcon : System.ComponentModel.Component
    {
        #region Control initialization

        /// <summary>
        /// The container holds notifyIcon1, so disposing it disposes the tray icon too.
        /// </summary>
        private IContainer components;          // Defines container for all embedded non-visible controls
        private NotifyIcon notifyIcon1;

        /// <summary>
        /// Disposes all associated resources.
        /// </summary>
        /// <param name="disposing">True if Dispose method was called directly, not from destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // The flag is set first so frame-change callbacks that arrive while disposal runs no
            // longer touch the icon or the frame cache.
            this.disposing = true;
            // Animation must stop before any frame icon or the image is released, because the
            // animator keeps reading the image.
            Animate(false);
            // The container owns notifyIcon1, which is created with it, so this call disposes it
            // as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (notifyIcon1 != null)
                notifyIcon1.Dispose();

            // Frame icons are released only after the NotifyIcon that may still be showing one of
            // them.
            DisposePrecachedIcons();
            base.Dispose(disposing);
        }


        /// <summary>
        /// Initializes component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.notifyIcon1 = new NotifyIcon(components);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon";
            this.notifyIcon1.Visible = true;
        }

        /// <summary>
        /// Initializes a new instance of the AnimatedNotifyIcon class.
        /// </summary>
        public AnimatedNotifyIcon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the AnimatedNotifyIcon class with specified container.
        /// </summary>
        /// <param name="container">The IContainer that contains AnimatedNotifyicon.</param>
        /// <remarks>
        /// Required for Windows.Forms Class Compliance
        /// </remarks>
        public AnimatedNotifyIcon(IContainer container)
        {
            ///Required for Windows.Forms Class Composition Designer support
            container.Add(this);

            // The outer container now disposes this component along with its other children.
            InitializeComponent();
        }

        #endregion

        #region Animated GIF format support

        protected int animationFrame;           // Current animated icon frame
        protected int animationFramesCount;     // Current animated icon total frames count
        protected System.Drawing.Image animatedIcon;              // Animated GIF image object reference
        bool currentlyAnimating;                // True if animation is in progress
        Icon[] precachedIcons;                  // Array of precached animation frames
        bool wasShowingAnimation;               // True if animation was in progress when visibility last changed
        bool disposing;                         // True once Dispose has been called

        /// <summary>
        /// Gets or sets animated icon for NotifyIconAnimated in animated GIF format.
        /// </summary>
        /// <remarks>
        /// Set this property to a .gif format image which is animated to have animation in NotifyIconAnimated.
        /// If this property was not set or animated .gif is not specified, NotifyIcon behaves just
        /// like original NotifyIcon component.
        /// </remarks>
        [
        // Design properties
        DefaultValue(null),
        Localizable(true),
        Description("Specify an animated GIF image which animation to use"),
        Browsable(true)
        ]
        public Image AnimatedGifIcon
        {
            get
            {
                return animatedIcon;
            }
            set
            {
                // Stop previous icon animation
                // Cannot Dispose previous icon until animation is stopped - GDI+ errors!
                Animate(false);

                // A null image clears the tray icon and frees the cached frames. The frame count
                // and array are left as they are.
                if (value == null)
                {
                    // Use no icon
                    notifyIcon1.Icon = null;
                    animatedIcon = null;
                    DisposePrecachedIcons();

                }
                else
                {
                    // This is a reference comparison. Setting the same image again keeps its
                    // cached frames and current frame, and only restarts animation.
                    if (value != animatedIcon)          // User could set same image without changing it
                    {
                        // Use new icon
                        animatedIcon = value;

                        // Get animation information
                        animationFramesCount = animatedIcon.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time);

                        // Precache animation frames
                        DisposePrecachedIcons();
                        // Slots are filled on first use by GetIconForFrame, so each frame is
                        // converted at most once per image.
                        precachedIcons = new Icon[animationFramesCount];    // Initialize array

                        // First animation frame displayed now
                        animationFrame = 0;
                    }

                    // An image reporting zero frames matches neither branch, so the current tray
                    // icon stays. In design mode a multi-frame image is not animated and no icon
                    // is assigned here.
                    if (animationFramesCount > 1)
                    {
                        // If more than one frame, image is animated; animate it unless in design mode
                        if (!DesignMode)
                        {
                            Animate(true);
                        }
                    }
                    else if (animationFramesCount == 1)
                    {
                        // One frame means that image is not animated
                        notifyIcon1.Icon = GetIconForFrame(0);
                    }
                }
            }
        }

        /// <summary>
        /// Starts / stops icon animation.
        /// </summary>
        /// <param name="animate">True if icon animation should be started; false to stop animation.</param>
        private void Animate(bool animate)
        {
            // Starting twice would add a second ImageAnimator subscription, and stopping twice is
            // pointless. Calls that match the current state do nothing.
            if (animate != currentlyAnimating)
            {
                if (animate)
                {
                    // Without an image, currentlyAnimating stays false, so a later start can still
                    // succeed.
                    if (animatedIcon != null)
                    {
                        ImageAnimator.Animate(animatedIcon, new EventHandler(this.OnFrameChanged));
                        currentlyAnimating = animate;
                    }
                }
                else
                {
                    // If animation is in progress
                    if (animatedIcon != null)
                    {
                        // StopAnimate must get the same image and handler that were passed to
                        // Animate. The setter stops animation before replacing animatedIcon to
                        // keep that true.
                        ImageAnimator.StopAnimate(
                            animatedIcon, new EventHandler(this.OnFrameChanged));
                        currentlyAnimating = animate;
                    }
                }

            }
        }

        /// <summary>
        /// Advances animation frame and invalidates NotifyIcon icon for redraw.
        /// </summary>
        /// <param name="sender">The source of event.</param>
        /// <param name="e">The EventArgs event data.</param>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            if (!disposing)
            {
                // The frame index is kept here rather than read from the image and wraps to 0.
                // With 4 frames the shown sequence after setting is 1, 2, 3, 0, 1, and so on.
                if (++animationFrame >= animationFramesCount)
                {
                    animationFrame = 0;
                }

                // This overwrites any Icon set through the Icon property while animation runs.
                notifyIcon1.Icon = GetIconForFrame(animationFrame);
            }
        }

        /// <summary>
        /// Disposes all precached animation icons.
        /// </summary>
        private void DisposePrecachedIcons()
        {
            if (precachedIcons != null)
            {
                foreach (Icon icon in precachedIcons)
                {
                    if (icon != null) icon.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets precached or precaches specified animation frame as Icon.
        /// </summary>
        /// <param name="frameNum">Frame number to load as Icon.</param>
        /// <returns>Icon object containing animation frame.</returns>
        private Icon GetIconForFrame(int frameNum)
        {
            // Precondition: precachedIcons is allocated for the current image and frameNum is
            // between 0 and animationFramesCount - 1.
            if (precachedIcons[frameNum] == null)
            {
                animatedIcon.SelectActiveFrame(
                    System.Drawing.Imaging.FrameDimension.Time, frameNum);
                using (Bitmap frame = new Bitmap(animatedIcon)) // a 32 bpp copy: an icon made from an indexed GIF frame can't be drawn under Mono
                    precachedIcons[frameNum] = Icon.FromHandle(frame.GetHicon());
            }

            // The same Icon instance is returned on every call for a frame. Callers must not
            // dispose it; DisposePrecachedIcons does.
            return precachedIcons[frameNum];
        }

        #endregion

        #region Control properties and methods

        /// <summary>
        /// Displays a balloon tip in the taskbar for the specified time period.
        /// </summary>
        /// <param name="timeout">The time period, in milliseconds, the balloon tip should display.</param>
        public void ShowBalloonTip(int timeout)
        {
            notifyIcon1.ShowBalloonTip(timeout);
        }

        /// <summary>
        /// Displays a balloon tip with the specified title, text, and icon
        /// in the taskbar for the specified time period.
        /// </summary>
        /// <param name="timeout">The time period, in milliseconds, the balloon tip should display.</param>
        /// <param name="tipTitle">The title to display on the balloon tip.</param>
        /// <param name="tipText">The text to display on the balloon tip.</param>
        /// <param name="tipIcon">One of the System.Windows.Forms.ToolTipIcon values.</param>
        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            notifyIcon1.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
        }



        /// <summary>
        /// Gets or sets the text to display on the balloon tip associated with the notification area icon.
        /// </summary>
        public String BalloonTipText
        {
            get { return notifyIcon1.BalloonTipText; }
            set { notifyIcon1.BalloonTipText = value; }
        }

        /// <summary>
        /// Gets or sets the icon to display on the balloon tip associated with the notification area icon.
        /// </summary>
        public ToolTipIcon BalloonTipIcon
        {
            get { return notifyIcon1.BalloonTipIcon; }
            set { notifyIcon1.BalloonTipIcon = value; }
        }

        /// <summary>
        /// Gets or sets the title of the balloon tip displayed when the mouse pointer hovers over the notification area icon.
        /// </summary>
        public String BalloonTipTitle
        {
            get { return notifyIcon1.BalloonTipTitle; }
            set { notifyIcon1.BalloonTipTitle = value; }
        }

        /// <summary>
        /// Gets or sets the shortcut menu for the icon.
        /// </summary>
        public ContextMenu ContextMenu
        {
            get { return notifyIcon1.ContextMenu; }
            set { notifyIcon1.ContextMenu = value; }
        }

        /// <summary>
        /// Gets or sets the shortcut menu associated with the NotifyIcon.
        /// </summary>
        public ContextMenuStrip ContextMenuStrip
        {
            get { return notifyIcon1.ContextMenuStrip; }
            set { notifyIcon1.ContextMenuStrip = value; }
        }

        /// <summary>
        /// Gets or sets the current icon. 
        /// </summary>
        /// <remarks>
        /// When AnimatedGifIcon is not null, this Icon is not used.
        /// </remarks>
        public Icon Icon
        {
            // While a GIF animates, the next frame change replaces a value set here.
            get { return notifyIcon1.Icon; }
            set { notifyIcon1.Icon = value; }
        }

        /// <summary>
        /// Gets or sets the ToolTip text displayed when the mouse pointer rests on a notification area icon.
        /// </summary>
        public String Text
        {
            get { return notifyIcon1.Text; }
            set { notifyIcon1.Text = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the icon is visible in the notification area of the taskbar.
        /// </summary>
        /// <remarks>
        /// Use this property to display / hide icon in notification area.
        /// Hiding the icon stops animation; showing it again resumes animation that was in progress.
        /// </remarks>
        public bool Visible
        {
            get { return notifyIcon1.Visible; }
            set
            {
                notifyIcon1.Visible = value;
                // Hiding always stops animation. Showing restarts it if animation ran before the
                // last hide or is running now. For example, hide while animating stores true, and
                // a later show then calls Animate(true).
                bool wasShowing = ((value == true) && (this.wasShowingAnimation == true || this.currentlyAnimating == true));
                this.wasShowingAnimation = this.currentlyAnimating;
                Animate(wasShowing);
            }
        }

        /// <summary>Gets or sets an object that contains data about the component.</summary>
        public object Tag
        {
            get
            {
                // Tag is stored on the inner NotifyIcon, where event handlers read it through the
                // sender.
                return notifyIcon1.Tag;
            }
            set
            {
                notifyIcon1.Tag = value;
            }
        }

        #endregion

        /// <summary>
        /// All events below are forwarded to the inner NotifyIcon, so handlers receive that
        /// NotifyIcon as sender, not this component.
        /// </summary>
        public event EventHandler BalloonTipClicked
        {
            add
            {
                this.notifyIcon1.BalloonTipClicked += value;
            }
            remove
            {
                this.notifyIcon1.BalloonTipClicked -= value;
            }
        }

        public event EventHandler BalloonTipClosed
        {
            add
            {
                this.notifyIcon1.BalloonTipClosed += value;
            }
            remove
            {
                this.notifyIcon1.BalloonTipClosed -= value;
            }
        }

        public event EventHandler BalloonTipShown
        {
            add
            {
                this.notifyIcon1.BalloonTipShown += value;
            }
            remove
            {
                this.notifyIcon1.BalloonTipShown -= value;
            }
        }

        public event EventHandler Click
        {
            add
            {
                this.notifyIcon1.Click += value;
            }
            remove
            {
                this.notifyIcon1.Click -= value;
            }
        }

        public event EventHandler DoubleClick
        {
            add
            {
                this.notifyIcon1.DoubleClick += value;
            }
            remove
            {
                this.notifyIcon1.DoubleClick -= value;
            }
        }

        public event MouseEventHandler MouseClick
        {
            add
            {
                this.notifyIcon1.MouseClick += value;
            }
            remove
            {
                this.notifyIcon1.MouseClick -= value;
            }
        }

        public event MouseEventHandler MouseDoubleClick
        {
            add
            {
                this.notifyIcon1.MouseDoubleClick += value;
            }
            remove
            {
                this.notifyIcon1.MouseDoubleClick -= value;
            }
        }

        public event MouseEventHandler MouseDown
        {
            add
            {
                this.notifyIcon1.MouseDown += value;
            }
            remove
            {
                this.notifyIcon1.MouseDown -= value;
            }
        }

        public event MouseEventHandler MouseMove
        {
            add
            {
                this.notifyIcon1.MouseMove += value;
            }
            remove
            {
                this.notifyIcon1.MouseMove -= value;
            }
        }

        public event MouseEventHandler MouseUp
        {
            add
            {
                this.notifyIcon1.MouseUp += value;
            }
            remove
            {
                this.notifyIcon1.MouseUp -= value;
            }
        }
    }
}
