/*
 * Sends SMS and voice messages through the MessageMedia library's MessageController. Each call
 * copies this object's credentials and proxy options into the controller's account and settings,
 * validates the number and text, and queues one message. SendSMS() then sends the controller's
 * outbox synchronously and logs the result. The constructor subscribes handlers to controller
 * events: delivery reports update the in-memory sent list, credit checks update MessageCredits,
 * and errors are logged. Dispose removes those handlers. MessageSentLog always holds the text of
 * the most recent outcome, whether success, validation failure or error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageMedia.Common;
using MessageMedia.Diagnostics;
using MessageMedia.Events;
using MessageMedia.Gateway.ActionResult;
using MessageMedia.Messaging;


namespace Talmevik.Common
{
    public class SMSMediaClass : SMSClass, IDisposable
    {
        #region Properties

        /// <summary>
        /// These proxy options reach the controller only through CollectFormData, and only when
        /// UseProxySettings is true.
        /// </summary>
        public bool UseProxySettings { set; get; }
        public bool UseDefaultCredentials { set; get; }
        public string ProxyHostname { set; get; }
        /// <summary>
        /// Parsed as an integer in CollectFormData; text that is not a number becomes port 0.
        /// </summary>
        public string ProxyPort { set; get; }
        public string ProxyUsername { set; get; }
        public string ProxyPassword { set; get; }
        public string ProxyDomain { set; get; }

        /// <summary>
        /// Set from the account balance by a successful TestConnection and by each successful
        /// credit-check event.
        /// </summary>
        public int MessageCredits { set; get; }

        /// <summary>
        /// When true, AddToOutbox builds a voice message and also accepts landlines; when false it
        /// builds an SMS and accepts only Valid or IsMobile numbers.
        /// </summary>
        public bool SMSMessageText { set; get; }

        /// <summary>
        /// Filled from successful sends and searched by MessageID when delivery reports arrive;
        /// nothing in this class removes entries.
        /// </summary>
        List<MessageOut> _sentItems = new List<MessageOut>();
        private List<MessageOut> SentItems
        {
            get { return _sentItems; }
            set { _sentItems = value; }
        }

        /// <summary>
        /// Success flag of the last synchronous send.
        /// </summary>
        public bool MessageSent { set; get; }

        /// <summary>
        /// Write-only: replaces the controller's logger with a file logger, which affects every
        /// instance that logs through MessageController.Settings.
        /// </summary>
        public string LogFilePath
        {
            set
            {
                MessageController.Settings.Logger = Logger.CreateLogger(LogType.File, value);
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SMSMediaClass()
        {
            // The controller's account and events are shared: each new instance subscribes its
            // handlers, and Dispose releases them.
            MessageController.UserAccount.Country = Countries.Australia;

            // Verbosity is set on the Logger type itself, not on one logger instance.
            Logger.Verbosity =LogVerbosity.All ;

            MessageController.CheckRepliesComplete +=
                new CheckRepliesCompleteEventHandler(MessageController_CheckRepliesComplete);
            MessageController.CheckCreditComplete +=
                new CheckCreditCompleteEventHandler(MessageController_CheckCreditComplete);
            MessageController.ConfirmRepliesComplete +=
                new ConfirmRepliesCompleteEventHandler(MessageController_ConfirmRepliesComplete);
            MessageController.ErrorThrown += new ErrorThrownEventHandler(MessageController_ErrorThrown);
        }

        /// <summary>
        /// Releases this instance's handlers from the controller's shared events.
        /// </summary>
        public void Dispose()
        {
            // Each removal builds a new delegate, but it still matches the one added in the
            // constructor because delegates compare equal on target and method.
            MessageController.CheckRepliesComplete -=
                new CheckRepliesCompleteEventHandler(MessageController_CheckRepliesComplete);
            MessageController.CheckCreditComplete -=
                new CheckCreditCompleteEventHandler(MessageController_CheckCreditComplete);
            MessageController.ConfirmRepliesComplete -=
                new ConfirmRepliesCompleteEventHandler(MessageController_ConfirmRepliesComplete);
            MessageController.ErrorThrown -= new ErrorThrownEventHandler(MessageController_ErrorThrown);
        }

        /// <summary>
        /// Finds the first sent item with each report's MessageID and copies the status and
        /// received time onto it; reports with no matching item are skipped.
        /// </summary>
        private void UpdateSentItemsDeliveryStatus(MessageList deliveryReports)
        {
            foreach (DeliveryReport report in deliveryReports)
            {
                MessageOut sentMessage = SentItems.Find(delegate(MessageOut test) { return test.MessageID == report.MessageID; });
                if (sentMessage != null)
                {
                    sentMessage.DeliveryStatus = report.Status;
                    sentMessage.DeliveryTime = report.Received;
                }
            }
        }

        /// <summary>
        /// Checks the number before the text, so only the first empty value is reported and logged.
        /// </summary>
        private bool ValidateMessageDetails(string mobile, string msg)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                MessageSentLog = "Empty mobile phone number";
                if (ShowMessage)
                    MessageBox.Show("You must enter a mobile phone number", "Error",
                   MessageBoxButtons.OK, MessageBoxIcon.Information);

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                return false;
            }
            else if (string.IsNullOrEmpty(msg))
            {
                MessageSentLog = "Empty mobile message to send";
                if (ShowMessage)
                    MessageBox.Show("You must enter a message to send", "Error",
                   MessageBoxButtons.OK, MessageBoxIcon.Information);

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                return false;
            }
            return true;
        }

        #region set up connection

        /// <summary>
        /// collect form data
        /// </summary>
        private void CollectFormData()
        {
            // Setup messaging account
            MessageController.UserAccount.User = UserName;
            MessageController.UserAccount.Password = Password;

            // Setup proxy
            MessageController.Settings.Proxy.UseProxy = UseProxySettings;
            if (MessageController.Settings.Proxy.UseProxy == true)
            {
                MessageController.Settings.Proxy.HostName = ProxyHostname;

                int port = 0;
                // TryParse leaves port at 0 on failure, so "8080" gives 8080, while "abc", null or
                // an empty string all give 0.
                int.TryParse(ProxyPort, out port);
                MessageController.Settings.Proxy.Port = port;
                MessageController.Settings.Proxy.UseDefaultCredentials = UseDefaultCredentials;

                if (MessageController.Settings.Proxy.UseDefaultCredentials == false)
                {
                    MessageController.Settings.Proxy.UserName = ProxyUsername;
                    MessageController.Settings.Proxy.Password = ProxyPassword;
                    MessageController.Settings.Proxy.Domain = ProxyDomain;
                }
                else
                {
                    MessageController.Settings.Proxy.UserName = string.Empty;
                    MessageController.Settings.Proxy.Password = string.Empty;
                    MessageController.Settings.Proxy.Domain = string.Empty;
                }
            }

        }

        /// <summary>
        /// test connection
        /// </summary>
        public bool TestConnection()
        {
            MessageController.Settings.Logger.WriteLine(LogEntryType.TestResult, "Test Connection.");

            // Runs the checks in order: connection details, then proxy or plain internet, then the
            // account. Each failure shows a message box even when ShowMessage is false, and
            // returns false.
            if (ValidateConnectionDetails())
            {
                CollectFormData();
            }
            else return false;

            // Test if proxy works
            var proxySettings = MessageController.Settings.Proxy;

            if (proxySettings.UseProxy)
            {
                bool proxyCanConnect = false;
                try
                {
                    proxyCanConnect = MessageController.TestProxy(proxySettings);
                }
                catch (Exception ex)
                {
                    // Resets the cursor before the box, since a failure can come while a wait
                    // cursor is showing.
                    Cursor.Current = System.Windows.Forms.Cursors.Default;
                    MessageBox.Show(String.Format("There was an error connecting with Proxy setting:\n\n {0}", ex.ToString()),
                        "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                if (!proxyCanConnect)
                {
                    MessageBox.Show("There was an error connecting with Proxy setting", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

            }
            else
            {
                // Check connection to the internet
                bool canConnectToTheInternet = false;
                try
                {
                    canConnectToTheInternet = MessageController.TestConnection();
                }
                catch (Exception ex)
                {
                    Cursor.Current = System.Windows.Forms.Cursors.Default;
                    MessageBox.Show(String.Format("There was an error connecting to the internet:\n\n {0}", ex.ToString()),
                        "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                if (!canConnectToTheInternet)
                {
                    MessageBox.Show("There was an error connecting to the internet", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }

            // Test username, password etc
            bool accountDetailsOk = false;
            try
            {
                // The proxy settings are passed even when UseProxy is false.
                accountDetailsOk = MessageController.TestAccount(MessageController.UserAccount, proxySettings);
            }
            catch (Exception ex)
            {
                Cursor.Current = System.Windows.Forms.Cursors.Default;
                MessageBox.Show(String.Format("There was an error connecting to the Message Media gateway:\n\n {0}", ex.ToString()),
                    "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (accountDetailsOk)
            {
                int balance = MessageController.UserAccount.Balance;
                // The balance is kept in MessageCredits as well as shown to the user.
                MessageCredits = balance;
                MessageBox.Show(String.Format("Connection Succeeded.\n\nYou have {0} message credits available.", balance),
                    "Connection Succeeded", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("The username or password were incorrect", "Connection Failed", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return false;
            }
            return true;
        }
        /// <summary>
        /// add to outbox
        /// </summary>
        public bool AddToOutbox(string mobile, string msg)
        {
            // Queues with message ID 0.
            return AddToOutbox(mobile, msg, 0);
        }
        public bool AddToOutbox(string mobile, string msg, int messageID)
        {
            // The single & evaluates both checks. If the username and the mobile are both empty,
            // both boxes can appear and MessageSentLog ends as "Empty mobile phone number".
            if (ValidateConnectionDetails() & ValidateMessageDetails(mobile, msg))
            {
                CollectFormData();
            }
            else return false;

            MessageOut newMessage;
            string validPhoneNumber;
            // Check if a valid landline or mobile number was specified
            PhoneNumberValidity validFormat = MessageController.PhoneNumberIsValid(mobile, out validPhoneNumber);


            if (!SMSMessageText)
            {
                if (validFormat == PhoneNumberValidity.Valid
                    || validFormat == PhoneNumberValidity.IsMobile)
                {

                    // Add SMS to outbox                
                    newMessage = new MessageMedia.SMS.SMSMessage(validPhoneNumber, msg, 0, messageID);


                }
                else
                {
                    MessageSentLog = "The phone number you specified is not a valid mobile phone number.\n\nPlease specify a valid mobile phone number.";
                    // The rejection is either shown or logged, not both, unlike the validators,
                    // which always log.
                    if (ShowMessage)
                        MessageBox.Show(MessageSentLog, "Mobile Phone Number Invalid", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                    return false;
                }
            }
            else
            {
                if (validFormat == PhoneNumberValidity.IsLandline ||
                    validFormat == PhoneNumberValidity.Valid ||
                    validFormat == PhoneNumberValidity.IsMobile)
                {
                    // The voice branch accepts landline, valid and mobile numbers.
                    newMessage = new MessageMedia.Voice.VoiceMessage(validPhoneNumber, msg, 0, messageID);
                }
                else
                {
                    MessageSentLog = "The phone number you specified is not a valid landline or mobile phone number.\n\nPlease specify a valid landline phone number.";
                    if (ShowMessage)
                        MessageBox.Show(MessageSentLog, "Phone Number Invalid", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                    return false;
                }
            }
            // True only means queued; nothing is sent until SendSMS() runs.
            MessageController.AddToQueue(newMessage);
            return true;
        }

        /// <summary>
        /// send sms
        /// </summary>
        public override long SendSMS(string mobile, string msg, int messageID = 1)
        {
            bool valid = AddToOutbox(mobile, msg, messageID);
            long iSendStatus = -1;

            // if message success then start sending message
            if (valid)
            {
                iSendStatus = SendSMS();
            }

            return iSendStatus;
        }

        /// <summary>
        /// action send message
        /// </summary>
        public long SendSMS()
        {
            // Sends whatever is in the controller's outbox, not just the message this object
            // queued last.
            SendMessagesResult result = MessageController.SendMessagesSynchronous();
            SendMessagesComplete(result);

            long iSendStatus = -1;
            if (result.Success)
                iSendStatus = 1;

            return iSendStatus;
        }

        /// <summary>
        /// send message complete event
        /// </summary>
        private void SendMessagesComplete(SendMessagesResult e)
        {
            string message = string.Empty;
            MessageSent = e.Success;
            if (e.Success)
            {
                SentItems.AddRange(e.Messages);
                foreach (MessageOut sentMessage in e.Messages)
                {
                    message = "SMS sent to " + sentMessage.PhoneNumber + ", Msg = " + sentMessage.MessageText + ", MessageID = " + sentMessage.MessageID;
                    MessageController.Settings.Logger.WriteLine(LogEntryType.Information, message);
                }
                // The plural choice follows the count: 3 gives "3 messages were sent", while 1 and
                // also 0 give the singular "message was".
                message = string.Format("{0} message{1} sent successfully. Messages in outbox: {2}, Messages in sent items: {3}",
                    e.Messages.Count, e.Messages.Count > 1 ? "s were" : " was", MessageController.Outbox.Count, SentItems.Count);
                
                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, message);
                MessageSentLog = message;
            }
            else
            {
                foreach (MessageOut sendMessage in e.Messages)
                {
                    message = "SMS failed to " + sendMessage.PhoneNumber + ", Msg = " + sendMessage.MessageText + ", MessageID = " + sendMessage.MessageID
                        + "Error: " + (e.Exception != null ? e.Exception.ToString() : "Unknown");

                    MessageController.Settings.Logger.WriteLine(LogEntryType.Information, message);
                }

                message = e.Exception != null ? e.Exception.ToString() : "Unknown error"; 
                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, message);
                message = e.Exception != null ? e.Exception.Message : "Unknown error";
                MessageSentLog = message;
            }
        }

        private void MessageController_CheckRepliesComplete(object sender, CheckRepliesCompleteEventArgs e)
        {
            // Only delivery reports are processed; incoming replies are counted only to decide
            // whether to log that nothing arrived.
            if (e.Success)
            {
                if (e.DeliveryReports.Count > 0)
                {
                    // The statuses are updated first, so the report lines built below show the new
                    // status and time from SentItems.
                    UpdateSentItemsDeliveryStatus(e.DeliveryReports);

                    string deliveryReportMessage = "Delivery Reports Received:";
                    foreach (DeliveryReport report in e.DeliveryReports)
                    {
                        MessageOut original = SentItems.Find(delegate(MessageOut sentItem) { return sentItem.MessageID == report.MessageID; });
                        if (original != null)
                            deliveryReportMessage += string.Format("ID: {0}\nRecipient: {1}Delivery Status: {2}. Delivery Time: {3:dd/MM/yyyy HH:mm:ss}. Message: {4}\n",
                                original.MessageID, original.PhoneNumber, original.DeliveryStatus.ToString(), original.DeliveryTime, original.MessageText);
                        else
                            deliveryReportMessage += string.Format("ID: {0}\nDelivery Report: {1} (Message Contents Not Found In SentItems)\n", report.MessageID, report.MessageText);
                    }
                    MessageController.Settings.Logger.WriteLine(LogEntryType.TestResult, deliveryReportMessage);
                }

                if (e.Messages.Count == 0 && e.DeliveryReports.Count == 0)
                {
                    MessageController.Settings.Logger.WriteLine(LogEntryType.Information, "No new replies or delivery reports were received.");
                }
            }
            else
            {
                // On failure the full exception text, or "Unknown", is both logged and kept in
                // MessageSentLog.
                string deliveryReportMessage = string.Format("The following error occurred when checking for replies: {0}", e.Exception != null ? e.Exception.ToString() : "Unknown");

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, deliveryReportMessage);

                MessageSentLog = deliveryReportMessage;
            }
        }

        void MessageController_CheckCreditComplete(object sender, CheckCreditCompleteEventArgs e)
        {
            // A failed credit check leaves MessageCredits unchanged.
            if (e.Success)
                MessageCredits = e.Balance;

        }
        private void MessageController_ConfirmRepliesComplete(object sender, ConfirmRepliesCompleteEventArgs e)
        {
            if (e.Success)
            {
                MessageController.Settings.Logger.WriteLine(LogEntryType.TestResult,
                    "Replies confirmed successfully.");
            }
            else
            {
                MessageController.Settings.Logger.WriteLine(LogEntryType.Information,
                    "An error occurrent confirming replies.");
            }
        }
        /// <summary>
        /// Any controller error is logged with its exception, and its full text replaces
        /// MessageSentLog.
        /// </summary>
        private void MessageController_ErrorThrown(object sender, ErrorThrownEventArgs e)
        {
            MessageController.Settings.Logger.WriteException(e.Ex);
            MessageSentLog = e.Ex.ToString(); 
        }
        #endregion

    }
}
