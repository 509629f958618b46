using System;
using System.Collections.Generic;
using System.IO;
using MessageMedia.Messaging;
using Xunit;

namespace Talmevik.Common.Tests
{
    /// <summary>
    /// One test a job of the library, as a host program calls it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void TestConnectionReadsTheCredits()
        {
            var sms = Host.Sender("fresh");
            bool connected = false;
            // Answer joins its thread before returning, so the assignment made inside the lambda
            // is visible here.
            var boxes = Host.Answer(() => connected = sms.TestConnection());
            Assert.True(connected);
            // Host starts the gateway with 50 credits for the fresh account.
            Assert.Equal(50, sms.MessageCredits);
            Assert.Equal(new[] { "Connection Succeeded" }, boxes);
        }

        [Fact]
        public void SendSMSSendsOneMessage()
        {
            var sms = Host.Sender("demo");
            long result = 0;
            Host.Answer(() => result = sms.SendSMS("(04) 1234-5678", "Your appointment is at 9:00", 5));
            Assert.Equal(1, result);
            Assert.True(sms.MessageSent);
            Assert.StartsWith("1 message was sent successfully.", sms.MessageSentLog);
        }

        [Fact]
        public void QueuedMessagesAreSentTogether()
        {
            var sms = Host.Sender("demo");
            long result = 0;
            Host.Answer(() =>
            {
                Assert.True(sms.AddToOutbox("0412 345 678", "First"));
                Assert.True(sms.AddToOutbox("+44 7700 900123", "Second", 8));
                result = sms.SendSMS();
            });
            // Two queued messages still yield a result of 1.
            Assert.Equal(1, result);
            Assert.StartsWith("2 messages were sent successfully. Messages in outbox: 0", sms.MessageSentLog);
        }

        [Fact]
        public void DialogSendsTheEditedMessageAndRecordsIt()
        {
            var sms = Host.Sender("demo");
            string log = Host.LogTo(sms);
            var saved = new List<string>();
            // Starts as a non-null value so the Assert.Null below proves the schedule hook ran and
            // was given a null date.
            DateTime? scheduleDate = DateTime.MinValue;
            // The 42 returned here is the MessageID the log is expected to show.
            SMSClass.SaveSMS = (phone, text, direction, objectGUID, patientGUID, type) => { saved.Add(phone + "|" + text + "|" + type); return 42; };
            SMSClass.SaveScheduledSMS = (phone, text, date, patientGUID, patient, failed) => { scheduleDate = date; return !failed; };
            string shown = null;
            long result = 0;
            var boxes = Host.Answer(
                () => result = sms.SendSMS("0412345678", new SMSSendObj(), "Hello [Name].", "SMS", text => text.Replace("[Name]", "Jane")),
                form => { shown = form.Message; Host.Dialog("btnOK", shown + " See you.")(form); });
            Assert.Equal("Hello Jane.", shown);
            Assert.Equal(1, result);
            Assert.Equal(new[] { "0412345678|Hello Jane. See you.|SMS" }, saved);
            Assert.Null(scheduleDate);
            Assert.Equal(new[] { "Information" }, boxes);
            Assert.Contains("Msg = Hello Jane. See you., MessageID = 42", File.ReadAllText(log));
        }

        [Fact]
        public void LogFileGetsTimeStampedLines()
        {
            var sms = Host.Sender("demo");
            string log = Host.LogTo(sms);
            Host.Answer(() => sms.SendSMS("0412 345 678", "Log me", 9));
            // The spaced local number is expected in the log as +61412345678, with the last
            // SendSMS argument, 9, as its MessageID.
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d Information: SMS sent to \+61412345678, Msg = Log me, MessageID = 9",
                File.ReadAllText(log));
        }

        [Fact]
        public void DeliveryReportsAreLoggedUntilConfirmed()
        {
            var sms = Host.Sender("demo");
            string log = Host.LogTo(sms);
            Host.Answer(() => sms.SendSMS("0412 345 678", "Report me", 77));
            MessageController.CheckReplies();
            Assert.Matches(@"ID: 77\nRecipient: \+61412345678Delivery Status: Delivered\. Delivery Time: [\d/]+ [\d:]+\. Message: Report me",
                File.ReadAllText(log));
            MessageController.ConfirmReplies();
            // Checked before the second CheckReplies, so the message below can only come from that
            // later call.
            Assert.DoesNotContain("No new replies", File.ReadAllText(log));
            MessageController.CheckReplies();
            Assert.Contains("No new replies or delivery reports were received.", File.ReadAllText(log));
        }
    }
}
