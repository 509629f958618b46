using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using MessageMedia.Messaging;
using Talmevik.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talmevik.Common.Tests
{
    /// <summary>
    /// Plays the host program: starts the gateway stand-in once, makes senders for its accounts,
    /// and answers the windows that the library opens as a user would.
    /// </summary>
    public static class Host
    {
        static Host()
        {
            string port = FreePort().ToString();
            new Thread(() => MessageMediaGateway.Program.Main(new[] { port,
                "demo:secret:1000", "fresh:secret:50", "poor:secret:1", "credit:secret:7" })) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("MESSAGEMEDIA_GATEWAY", "http://127.0.0.1:" + port + "/");
            for (int i = 0; i < 100 && !MessageController.TestConnection(); i++)
                Thread.Sleep(100);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static SMSMediaClass Sender(string user, string password = "secret")
        {
            return new SMSMediaClass { UserName = user, Password = password };
        }

        /// <summary>
        /// Points the library's log at a new file and returns its path.
        /// </summary>
        public static string LogTo(SMSMediaClass sms)
        {
            string path = Path.GetTempFileName();
            sms.LogFilePath = path;
            return path;
        }

        /// <summary>
        /// Runs call on a UI thread of its own; the send dialog is answered by fill, each message
        /// box with OK. Returns the captions of the message boxes shown.
        /// </summary>
        public static List<string> Answer(Action call, Action<frmSMSInputBox> fill = null)
        {
            var captions = new List<string>();
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                var answered = new HashSet<Form>();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        if (form.Visible && answered.Add(form))
                        {
                            if (form is frmSMSInputBox)
                                fill((frmSMSInputBox)form);
                            else
                            {
                                captions.Add(form.Text);
                                form.AcceptButton.PerformClick();
                            }
                        }
                };
                timer.Start();
                try { call(); }
                catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) error.Throw();
            return captions;
        }

        /// <summary>
        /// Fills the send dialog's controls that are named and presses one of its buttons.
        /// </summary>
        public static Action<frmSMSInputBox> Dialog(string button, string message = null, bool scheduled = false)
        {
            return form =>
            {
                if (message != null)
                    form.Controls["txtMessage"].Text = message;
                ((CheckBox)form.Controls["chkScheduled"]).Checked = scheduled;
                ((Button)form.Controls[button]).PerformClick();
            };
        }
    }
}
