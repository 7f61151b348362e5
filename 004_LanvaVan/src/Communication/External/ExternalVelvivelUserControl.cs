/*
 * Base WinForms control for device panels that polls on a 250 ms System.Timers timer. The timer
 * runs only while the window handle exists, and each tick is passed to the UI thread before the
 * overridable OnTimerElapsed runs. Subclasses attach their handlers in OnSubscribeToEvents and
 * release them in OnUnsubscribeToEvents, which are paired with handle creation and destruction.
 */
using System.Timers;
using System.ComponentModel;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Communication.External
{
    public class ExternalVelvivelUserControl : System.Windows.Forms.UserControl
    {
        #region Constructor

        public ExternalVelvivelUserControl()
            : base()
        {
            Timer.Interval = Interval;
            // Left off in the constructor; CreateHandle starts it once a handle exists.
            Timer.Enabled = false;
            Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }   

        #endregion
        #region Timer

        private int Interval
        {
            get { return 250; }
        }
        
        private readonly Timer _timer = new Timer();
        private Timer Timer
        {
            get { return _timer; }
        }

        protected bool TimerEnabled
        {
            get { return Timer.Enabled; }
            set { Timer.Enabled = value; }
        }

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread, so the call is marshalled through Invoke
        /// onto the thread that owns the control returned by InvokeRequiredEx.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Windows.Forms.Control c = null;
            if (Threadsafe.InvokeRequiredEx(this, out c))
            {
                c.Invoke(new Threadsafe.CallMethodDelegate(OnTimerElapsed));
            }
            else
            {
                OnTimerElapsed();
            }
        }
        #endregion

        public virtual ExternalVelvivelOEM ExternalVelvivelOEM{get; set;}

        protected virtual void OnTimerElapsed()
        {
        }

        protected virtual void OnSubscribeToEvents()
        {
        }
        protected virtual void OnUnsubscribeToEvents()
        {
        }

        /// <summary>
        /// Subscriptions are made before the timer starts, so the first tick finds them in place.
        /// </summary>
        protected override void CreateHandle()
        {
            base.CreateHandle();

            OnSubscribeToEvents();
            TimerEnabled = true;
        }

        /// <summary>
        /// Reverse order of CreateHandle: the timer is stopped and the handlers released before the
        /// handle goes away.
        /// </summary>
        protected override void DestroyHandle()
        {
            TimerEnabled = false;
            OnUnsubscribeToEvents();

            base.DestroyHandle();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExternalVelvivelUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Name = "ExternalVelvivelUserControl";
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);
        }
        #endregion        
    }
}
