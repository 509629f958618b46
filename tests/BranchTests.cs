using System;
using System.IO;
using MessageMedia.Messaging;
using Xunit;

namespace Talmevik.Common.Tests
{
    /// <summary>
    /// The checks and failures that the jobs rest on.
    /// </summary>
    public class BranchTests
    {
        #region Account and connection

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var sms = Host.Sender("demo", "wrong");
            bool connected = true;
            long result = 0;
            var boxes = Host.Answer(() =>
            {
                connected = sms.TestConnection();
                result = sms.SendSMS("0412 345 678", "Hello", 1);
            });
            Assert.False(connected);
            // Exactly one entry is expected, so the failed send may add no box of its own.
            Assert.Equal(new[] { "Connection Failed" }, boxes);
            Assert.Equal(-1, result);
            Assert.Equal("Invalid username or password.", sms.MessageSentLog);
        }

        [Fact]
        public void ProxyThatGoesNowhereFailsTheTest()
        {
            var sms = Host.Sender("demo");
            // GatewayProxy never bypasses a host, so even the loopback gateway is reached only
            // through this port, and TestProxy turns the failure into false.
            sms.UseProxySettings = true;
            sms.ProxyHostname = "127.0.0.1";
            sms.ProxyPort = Host.FreePort().ToString();
            bool connected = true;
            var boxes = Host.Answer(() => connected = sms.TestConnection());
            Assert.False(connected);
            Assert.Equal(new[] { "Login Failed" }, boxes);
        }

        [Fact]
        public void EmptyUsernameStopsBeforeTheDialog()
        {
            var sms = Host.Sender("");
            long result = 0;
            // The form handler throws if the dialog opens, so the empty username must be caught
            // first.
            var boxes = Host.Answer(() => result = sms.SendSMS("0412345678", new SMSSendObj(), "Hello", "SMS", null),
                form => { throw new Exception("The dialog opened."); });
            Assert.Equal(-1, result);
            Assert.Equal(new[] { "Information" }, boxes);
        }

        #endregion

        #region Sending

        [Fact]
        public void LandlineIsRefusedForSMSAndTakenByVoice()
        {
            var sms = Host.Sender("demo");
            long sms1 = 0, voice = 0;
            var boxes = Host.Answer(() =>
            {
                // By PhoneNumberIsValid, "(02) 9876 5432" becomes "0298765432" and then
                // "+61298765432". Its fourth character, 2, makes it IsLandline.
                sms1 = sms.SendSMS("(02) 9876 5432", "Call me", 3);
                sms.SMSMessageText = true;
                voice = sms.SendSMS("(02) 9876 5432", "Call me", 4);
            });
            Assert.Equal(-1, sms1);
            Assert.Equal(new[] { "Mobile Phone Number Invalid" }, boxes);
            Assert.Equal(1, voice);
        }

        [Fact]
        public void TooFewCreditsSendNothing()
        {
            var sms = Host.Sender("poor");
            long result = 0;
            Host.Answer(() =>
            {
                sms.AddToOutbox("0412 345 678", "One");
                sms.AddToOutbox("0412 345 679", "Two");
                result = sms.SendSMS();
            });
            Assert.Equal(-1, result);
            Assert.False(sms.MessageSent);
            Assert.Equal("Not enough credits: 2 messages, 1 credits.", sms.MessageSentLog);
            // SendMessagesSynchronous copies and clears the outbox before calling, so it is empty
            // even after a refusal.
            Assert.Empty(MessageController.Outbox);
        }

        [Fact]
        public void DialogCancelSendsNothingAndScheduleOnlyRecords()
        {
            var sms = Host.Sender("demo");
            string log = Host.LogTo(sms);
            int saves = 0;
            DateTime? scheduleDate = null;
            SMSClass.SaveSMS = (phone, text, direction, objectGUID, patientGUID, type) => ++saves;
            SMSClass.SaveScheduledSMS = (phone, text, date, patientGUID, patient, failed) => { scheduleDate = date; return true; };
            // Each start value differs from the expected one, so each assert proves its call
            // returned.
            long cancelled = 0, scheduled = -1;
            Host.Answer(() => cancelled = sms.SendSMS("0412345678", new SMSSendObj(), "Hello", "SMS", null), Host.Dialog("btnCancel"));
            Assert.Equal(-1, cancelled);
            Assert.Null(scheduleDate);
            // frmSMSInputBox gives a ScheduleDate only while its schedule box is checked.
            Host.Answer(() => scheduled = sms.SendSMS("0412345678", new SMSSendObj(), "Hello", "SMS", null), Host.Dialog("btnOK", null, true));
            Assert.Equal(0, scheduled);
            Assert.NotNull(scheduleDate);
            Assert.Equal(0, saves);
            Assert.DoesNotContain("SMS sent", File.ReadAllText(log));
        }

        #endregion

        #region Controller events

        [Fact]
        public void CheckCreditSetsTheCredits()
        {
            var sms = Host.Sender("credit");
            Host.Answer(() => sms.SendSMS("0412 345 678", "One credit", 2));
            MessageController.CheckCredit();
            Assert.Equal(6, sms.MessageCredits);
        }

        [Fact]
        public void GatewayDownReachesTheLogThroughErrorThrown()
        {
            var sms = Host.Sender("demo");
            string gateway = Environment.GetEnvironmentVariable("MESSAGEMEDIA_GATEWAY");
            // The variable is process-wide, so finally restores it for the other tests.
            Environment.SetEnvironmentVariable("MESSAGEMEDIA_GATEWAY", "http://127.0.0.1:" + Host.FreePort() + "/");
            try
            {
                // Call raises ErrorThrown with the network error and rethrows it. Run catches it
                // into the result, so CheckCredit does not throw.
                MessageController.CheckCredit();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MESSAGEMEDIA_GATEWAY", gateway);
            }
            // An exception's ToString starts with its full type name.
            Assert.StartsWith("System.Net.WebException", sms.MessageSentLog);
        }

        #endregion
    }
}
