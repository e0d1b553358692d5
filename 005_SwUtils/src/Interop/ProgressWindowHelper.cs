using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Interop
{
    /// <summary>
    /// The progress window of a quoting analysis. The analyses report their stages with a share of the work
    /// (a whole model reports 100 in all); an assembly divides <see cref="CurrentMultiplier"/> among its components
    /// and names the component being analysed in <see cref="CurrentPrefix"/>. Without a shown window the progress
    /// is still counted, so the analyses run the same way with or without a display.
    /// </summary>
    public static class ProgressWindowHelper
    {
        private static readonly object sync = new object();
        private static Form window;
        private static Label stageLabel;
        private static ProgressBar bar;

        public static double CurrentMultiplier { get; set; } = 1;
        public static string CurrentPrefix { get; set; } = "";

        /// <summary>Progress done so far, 0..100.</summary>
        public static double Progress { get; private set; }
        public static string Stage { get; private set; } = "";

        /// <summary>Shows the window (on its own UI thread); with <paramref name="resetProgress"/> the count starts again at 0.</summary>
        public static void Show(bool resetProgress)
        {
            lock (sync)
            {
                if (resetProgress)
                {
                    Progress = 0;
                    Stage = "";
                    CurrentMultiplier = 1;
                    CurrentPrefix = "";
                }
                if (window != null)
                {
                    return;
                }
                var ready = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    var form = new Form { Text = "Analyzing...", Width = 420, Height = 110, FormBorderStyle = FormBorderStyle.FixedDialog,
                        StartPosition = FormStartPosition.CenterScreen, ControlBox = false, ShowInTaskbar = false, TopMost = true };
                    stageLabel = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
                    bar = new ProgressBar { Dock = DockStyle.Bottom, Height = 24, Minimum = 0, Maximum = 100 };
                    form.Controls.Add(bar);
                    form.Controls.Add(stageLabel);
                    form.Shown += (s, e) => { Update(); ready.Set(); };
                    window = form;
                    Application.Run(form);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne(5000);
            }
        }

        /// <summary>Counts a finished stage: <paramref name="progress"/> of 100 of the current model, scaled by <see cref="CurrentMultiplier"/>.</summary>
        public static void Report(string stage, int progress)
        {
            lock (sync)
            {
                Progress = Math.Max(0, Math.Min(100, Progress + progress * CurrentMultiplier));
                Stage = string.IsNullOrEmpty(CurrentPrefix) ? stage : CurrentPrefix + ": " + stage;
            }
            Update();
        }

        /// <summary>Closes the window if it is open; never throws.</summary>
        public static void CloseSafe()
        {
            try
            {
                Form form;
                lock (sync)
                {
                    form = window;
                    window = null;
                }
                if (form != null && !form.IsDisposed)
                {
                    form.BeginInvoke(new Action(form.Close));
                }
            }
            catch (Exception ex)
            {
                global::Utils.Log.Trace(ex);
            }
        }

        private static void Update()
        {
            var form = window;
            if (form == null || form.IsDisposed || !form.IsHandleCreated)
            {
                return;
            }
            string stage = Stage;
            int value = (int)Progress;
            try
            {
                form.BeginInvoke(new Action(() =>
                {
                    stageLabel.Text = stage;
                    bar.Value = value;
                }));
            }
            catch (InvalidOperationException)
            {
                // the window is closing
            }
        }
    }
}
