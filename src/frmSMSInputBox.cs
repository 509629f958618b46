using System;
using System.Windows.Forms;

namespace Talmevik.Common
{
    /// <summary>
    /// Lets the user confirm or edit the number and text of a message, and schedule it, before
    /// it is sent.
    /// </summary>
    public partial class frmSMSInputBox : Form
    {
        public string Mobile { get { return txtMobile.Text; } }
        public string Message { get { return txtMessage.Text; } }
        public bool Scheduled { get { return chkScheduled.Checked; } }
        public DateTime? ScheduleDate { get { return Scheduled ? dtpScheduleDate.Value : (DateTime?)null; } }

        /// <summary>
        /// With showDialog, the dialog is shown modally here, so DialogResult can be read straight
        /// after construction.
        /// </summary>
        public frmSMSInputBox(string mobile, string message, string caption, SMSSendObj obj, bool showDialog, bool scheduled)
        {
            InitializeComponent();
            Text = caption;
            txtMobile.Text = mobile;
            txtMessage.Text = obj != null && obj.CoreBookmarks != null ? obj.CoreBookmarks(message) : message;
            chkScheduled.Checked = scheduled;
            if (showDialog)
                ShowDialog();
        }
    }
}
