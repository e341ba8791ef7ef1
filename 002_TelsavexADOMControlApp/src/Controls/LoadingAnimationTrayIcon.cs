/*
 * Turns the animated tray icon into a loading indicator that also shows a queue of balloon
 * messages. StartLoadingAnimation and StopLoadingAnimation count nested requests: the first start
 * swaps in the loading GIF, and the last stop puts back the saved icon. ShowMessage enqueues a
 * message, and DisplayNextMessage shows one balloon at a time, only while no loading animation
 * runs. A balloon's close, its click or the timer's tick each frees the slot and pulls the next
 * message, so messages queued during loading appear once the animation ends.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Telsavex.Adom.ControlApp.Controls
{
    internal class LoadingAnimationTrayIcon : AnimatedNotifyIcon
    {      
        public LoadingAnimationTrayIcon(IContainer container) : base(container)
        {
            this.BalloonTipClicked += new EventHandler(this.MessageQueueAnimatedTrayIcon_BalloonTipClicked);
            this.BalloonTipClosed += new EventHandler(this.MessageQueueAnimatedTrayIcon_BalloonTipClosed);

            // The timer belongs to the caller's container as well as being disposed in Dispose;
            // each tick ends the current message's slot after MessageTimeOut milliseconds.
            this.messageTimeoutTimer = new System.Windows.Forms.Timer(container);
            this.messageTimeoutTimer.Interval = this.messageTimeOut;
            this.messageTimeoutTimer.Tick += new EventHandler(this.messageTimeoutTimer_Tick);
            this.messageTimeoutTimer.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && this.messageTimeoutTimer!=null)
            {
                this.messageTimeoutTimer.Stop();
                this.messageTimeoutTimer.Dispose();
            }
        }        

        public Image LoadingAnimatedImage
        {
            get { return this.loadingAnimatedImage; }
            set { this.loadingAnimatedImage = value; }
        }

        [System.ComponentModel.Description("The tooltip message will close automatically after the specified period (in ms) if there is another message to be shown")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Localizable(false)]
        [System.ComponentModel.DefaultValue(10000)]
        public int MessageTimeOut
        {
            get { return this.messageTimeOut; }
            set
            {
                // Timer.Interval rejects values below 1, so a bad value throws here before
                // messageTimeOut changes.
                this.messageTimeoutTimer.Interval = value;
                this.messageTimeOut = value;
            }
        }

        void MessageQueueAnimatedTrayIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            // ShowBalloonTip inside DisplayNextMessage can close the balloon it replaces; that
            // close is ignored here so it neither clears the flag for the new balloon nor dequeues
            // another message.
            if (this.isShowingBalloon)
            {
                return; // the previous balloon closes because the next one is being shown
            }
            this.IsCurrentlyDisplayingMessage = false;
            // The sender is the inner NotifyIcon, because the events are forwarded to it; clearing
            // its Tag drops the message that a later click would read.
            NotifyIcon notifyIcon = (NotifyIcon)sender;
            notifyIcon.Tag = null;
            this.DisplayNextMessage();
        }

        void MessageQueueAnimatedTrayIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            NotifyIcon notifyIcon = (NotifyIcon)sender;
            // DisplayNextMessage stored the message in Tag; a null message or handler just moves
            // on to the next one.
            ToolTipMessage toolTipMessage = (ToolTipMessage)notifyIcon.Tag;
            if (toolTipMessage != null &&
                toolTipMessage.ToolTipClickHandler != null)
            {
                toolTipMessage.ToolTipClickHandler();
            }
            this.IsCurrentlyDisplayingMessage = false;
            this.DisplayNextMessage();
        }
        
        protected Queue<ToolTipMessage> ToolTipMessages
        {
            get { return this.toolTipMessages; }
            set { this.toolTipMessages = value; }
        }

        public void ShowMessage(ToolTipMessage message)
        {
            lock (this.toolTipMessages)
            {
                this.ToolTipMessages.Enqueue(message);
                this.DisplayNextMessage();
            }
        }

        protected bool IsCurrentlyDisplayingMessage
        {
            get
            {
                lock (this.isCurrentlyDisplayingMessageLock)
                {
                    return this.isCurrentlyDisplayingMessage;
                }
            }
            set
            {
                lock (this.isCurrentlyDisplayingMessageLock)
                {
                    this.isCurrentlyDisplayingMessage = value;
                }
            }
        }

        protected void DisplayNextMessage()
        {
            // A message is shown only when no balloon holds the slot, something is queued and no
            // loading animation runs; otherwise the queue stays intact for the next close, click,
            // tick or final stop.
            if (this.IsCurrentlyDisplayingMessage == false &&
                this.ToolTipMessages.Count > 0 &&
                this.IsCurrentlyAnimating == false)
            {
                ToolTipMessage toolTipMessage = this.ToolTipMessages.Dequeue();
                this.Tag = toolTipMessage;
                // Raised only around ShowBalloonTip, so that the closed event of the replaced
                // balloon is skipped.
                this.isShowingBalloon = true;
                this.ShowBalloonTip(this.MessageTimeOut, toolTipMessage.title, toolTipMessage.message, toolTipMessage.icon);
                this.isShowingBalloon = false;
                this.IsCurrentlyDisplayingMessage = true;
                // Stop then Start restarts the countdown, so each message gets a full
                // MessageTimeOut; with 10000 ms the next message can replace it 10 s later unless
                // it is closed or clicked first.
                this.messageTimeoutTimer.Stop();
                this.messageTimeoutTimer.Start();
            }
        }

        void messageTimeoutTimer_Tick(object sender, EventArgs e)
        {
            // Frees the slot even if the balloon is still visible, so the next queued message
            // replaces it; the timer stays stopped until another message is shown.
            this.IsCurrentlyDisplayingMessage = false;

            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
            if (timer != null)
            {
                timer.Stop();
            }
            this.DisplayNextMessage();
        }

        private int LoadingAnimationStartRequests
        {
            get { return this.loadingAnimationStartRequests; }
            set { this.loadingAnimationStartRequests = value; }
        }

        public bool IsCurrentlyAnimating
        {
            get { return this.isCurrentlyAnimating; }
        }

        public void StartLoadingAnimation(string iconText)
        {
            lock (this.animationStartStopLock)
            {
                // Every start is counted, even while already animating, so each caller must stop;
                // two starts need two non-forced stops.
                this.LoadingAnimationStartRequests++;

                if (this.IsCurrentlyAnimating == false)
                {
                    if (string.IsNullOrEmpty(iconText) == false)
                    {
                        this.Text = iconText;
                    }                    
                    // Only the first start saves the current icon and sets the GIF; the base
                    // setter begins frame animation when the image has more than one frame.
                    this.initialIcon = this.Icon;
                    base.AnimatedGifIcon = this.LoadingAnimatedImage;
                   
                    this.isCurrentlyAnimating = true;
                }
            }
        }

        public void StartLoadingAnimation()
        {
            this.StartLoadingAnimation(null);
        }

        public void StopLoadingAnimation(string iconText, bool forcefulStop)
        {
            lock (this.animationStartStopLock)
            {
                if (this.IsCurrentlyAnimating == true)
                {
                    if (string.IsNullOrEmpty(iconText) == false)
                    {
                        this.Text = iconText;
                    }
                    // A forced stop ends at once; otherwise the count drops and the animation ends
                    // only at zero, e.g. 2 -> 1 keeps animating and 1 -> 0 stops. Calls made while
                    // not animating change nothing, not even the count.
                    bool finalForcefulStop = forcefulStop || --this.LoadingAnimationStartRequests <= 0;
                    if (finalForcefulStop)
                    {
                        this.LoadingAnimationStartRequests = 0;
                        base.AnimatedGifIcon = null;

                        // Clearing AnimatedGifIcon stopped the frames and removed the icon, so the
                        // icon saved by the first start is restored.
                        this.Icon = this.initialIcon;

                        this.isCurrentlyAnimating = false;
                    }
                    // Releases messages held back during loading, though DisplayNextMessage shows
                    // one only after the final stop.
                    this.DisplayNextMessage();
                }
            }
        }

        public void StopLoadingAnimation(bool forceStop)
        {
            this.StopLoadingAnimation(null, forceStop);
        }

        private Image loadingAnimatedImage;
        private int messageTimeOut = 10000;
        
        private bool isCurrentlyDisplayingMessage = false;
        private bool isShowingBalloon;

        private Queue<ToolTipMessage> toolTipMessages =  new Queue<ToolTipMessage>(4);

        private readonly object isCurrentlyDisplayingMessageLock = new object();
        private readonly object animationStartStopLock = new object();
        private readonly System.Windows.Forms.Timer messageTimeoutTimer;

        private int loadingAnimationStartRequests = 0;
        private Icon initialIcon;
        private bool isCurrentlyAnimating = false;
    }
}
