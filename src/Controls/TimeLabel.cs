using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace DoubleTap.Controls
{
    /// <summary>
    /// Template control showing the time, raising TimeChanged once a minute after aligning to
    /// second 0.
    /// </summary>
    public class TimeLabel : RadControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the TimeLabel class.
        /// </summary>
        public TimeLabel()
        {
            base.DefaultStyleKey = typeof(TimeLabel);
        }

        #endregion

        #region Parts

        private const string TextBlockPartName = "PART_TextBlock";
        private TextBlock textBlock;
        private DispatcherTimer timer;
        private BackgroundWorker whileWorker;
        public event EventHandler TimeChanged;
		protected void OnTimeChanged(object sender, EventArgs args)
		{
			if (this.TimeChanged != null)
			{
                this.TimeChanged(this, args);
			}
		}
        #endregion

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate().
        /// In simplest terms, this means the method is called just before a UI element
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Find the TextBlock.
            this.textBlock = this.GetTemplatePart<TextBlock>(TextBlockPartName, true);
            // Strips the AM/PM suffix so only digits show; a 24-hour culture format passes through
            // unchanged.
            textBlock.Text = DateTime.Now.ToLocalTime().ToShortTimeString().Replace(" AM", "").Replace(" PM", "");
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMinutes(1);
            timer.Tick += new EventHandler(timer_Tick);

            whileWorker = new BackgroundWorker();
            whileWorker.DoWork += new DoWorkEventHandler(whileWorker_DoWork);
            whileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(whileWorker_RunWorkerCompleted);
            if (!DesignerProperties.IsInDesignTool)
                whileWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs back on the UI thread, so starting the DispatcherTimer here is allowed; refreshes at
        /// the aligned moment as a tick does, then the timer ticks on each minute after it.
        /// </summary>
        void whileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            timer_Tick(this, EventArgs.Empty);
            timer.Start();
        }

        void whileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DateTime dt;
            // Spins on a worker thread until the clock reaches second 0, so the one-minute timer
            // started on completion ticks on the minute boundary.
            do
            {
                dt = DateTime.Now;
            } while (dt.Second != 0);
        }

        /// <summary>
        /// Only stops the minute timer; an alignment already in progress still finishes and
        /// restarts it.
        /// </summary>
        public void Stop()
        {
            timer.Stop();
        }

        public void Update()
        {
            textBlock.Text = DateTime.Now.ToLocalTime().ToShortTimeString().Replace(" AM", "").Replace(" PM", "");
            // RunWorkerAsync throws if the worker is already running, so a second resume while
            // aligning is skipped.
            if (!whileWorker.IsBusy)
                whileWorker.RunWorkerAsync();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            textBlock.Text = DateTime.Now.ToLocalTime().ToShortTimeString().Replace(" AM", "").Replace(" PM", "");
            OnTimeChanged(this, new EventArgs());
        }

        #endregion
    }
}
