namespace TSscan_Client
{
    using System;
    using System.Windows.Forms;
    using BelreTo.Forms;

    /// <summary>
    /// The client's main window. The client's parts report to it through communication, from any
    /// thread; "scanningupdate" followed by a value shows the scanning progress. The window stays in front
    /// while settopmost, set from the scan options, is true.
    /// </summary>
    public class frmMain : TwForm
    {
        private const string ScanningUpdate = "scanningupdate";

        private static bool topMost;
        private static frmMain instance;

        private RegMon regMon;
        private Label lblStatus;

        public frmMain()
        {
            InitializeComponent();
            instance = this;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            TopMost = topMost;
            regMon = new RegMon();
        }

        public static bool settopmost
        {
            get { return topMost; }
            set
            {
                topMost = value;
                OnWindow(form => form.TopMost = value);
            }
        }

        public static void communication(string message)
        {
            OnWindow(form => form.ShowMessage(message));
        }

        /// <summary>
        /// Runs the action on the main window's thread, once the window is up.
        /// </summary>
        private static void OnWindow(Action<frmMain> action)
        {
            frmMain form = instance;
            if (form != null && form.IsHandleCreated && !form.IsDisposed)
            {
                form.BeginInvoke(action, form);
            }
        }

        private void ShowMessage(string message)
        {
            if (message.StartsWith(ScanningUpdate))
            {
                lblStatus.Text = "Scanning progress: " + message.Substring(ScanningUpdate.Length);
            }
            else
            {
                lblStatus.Text = message;
            }
        }

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "Ready";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmMain
            // 
            this.ContainterForm.Controls.Add(this.lblStatus);
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Name = "frmMain";
            this.Text = "Scanning client";
            this.ResumeLayout(false);
        }
    }
}
