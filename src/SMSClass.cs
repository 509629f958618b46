/*
 * Base for SMS senders: it holds the account credentials, a ShowMessage switch for message boxes,
 * and static hooks the host sets to store sent, failed and scheduled messages. The virtual SendSMS
 * checks that a username exists, lets the user edit the number and text in an input box, then
 * either sends at once through the subclass's abstract SendSMS or leaves sending to a schedule. It
 * records the outcome through whichever hooks are set. Failures and exceptions return -1, while a
 * scheduled message returns 0.
 */
using System;
using Talmevik.Common.Utility;
using MessageMedia.Diagnostics;
using MessageMedia.Messaging;

namespace Talmevik.Common
{
    public abstract class SMSClass
    {
        #region Properties

        /// <summary>
        /// Called after each dialog-confirmed send with the phone, the text, the input box's
        /// ScheduleDate, obj.PatientGUID, obj.Patient and obj.FailToSend; SendSMS ignores its
        /// result.
        /// </summary>
        public static Func<string, string, DateTime?, Guid?, string, bool, bool> SaveScheduledSMS { set; get; }

        /// <summary>
        /// Stores an immediate message before it is sent and returns the ID that is passed to the
        /// subclass sender and later to UpdateSMSStatus; SendSMS passes 0 as the byte argument.
        /// </summary>
        public static Func<string, string, byte, Guid, Guid?, string, int> SaveSMS { set; get; }

        /// <summary>
        /// Receives the saved message ID and false when an immediate send fails.
        /// </summary>
        public static Action<int, bool> UpdateSMSStatus { set; get; }




        public String UserName { set; get; }
        public String Password { set; get; }
        public string MessageSentLog { set; get; }

        /// <summary>
        /// When false, validation problems go only to the log, not to a message box.
        /// </summary>
        private bool _showMessage = true;

        public bool ShowMessage
        {
            get { return _showMessage; }
            set { _showMessage = value; }
        }

        #endregion


        /// <summary>
        /// The virtual SendSMS treats a result of 0 or more as success and a negative one as
        /// failure.
        /// </summary>
        public abstract long SendSMS(string aSMSphone, string aSMSMessage, int IDMessage);

        /// <summary>
        /// Send a sms through this class
        /// </summary>
        public virtual long SendSMS(string aPhone, SMSSendObj obj, string aMessage, string type, Func<string, string> ReplaceBookmarks)
        {
            try
            {
                // Only the username is checked here. A null obj throws on the next line, and the
                // catch turns that into -1.
                if (!CanSMS()) return -1;
                obj.CoreBookmarks = ReplaceBookmarks;
                var fc = new frmSMSInputBox(aPhone, aMessage, "Send SMS", obj, true, false);
                // On OK the edited phone and text replace the arguments and are copied back onto
                // obj; any other dialog result cancels with -1.
                if (fc.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    aMessage = fc.Message;
                    aPhone = fc.Mobile;
                    obj.Message = aMessage;
                    obj.Mobile = aPhone;
                }
                else return -1;
                if (!string.IsNullOrEmpty(aMessage) && !string.IsNullOrEmpty(aPhone))
                {
                    long ret = 0;
                    // For a scheduled message nothing is sent here and ret stays 0. Otherwise
                    // messageID starts at 1, so without the SaveSMS hook, or with an empty type,
                    // the subclass still gets ID 1. A null type passes the empty-string check.
                    if (!fc.Scheduled)
                    {
                        int messageID = 1;
                        if (SaveSMS != null && type != string.Empty && obj != null)
                            messageID = SaveSMS(aPhone, aMessage, 0, obj.ObjectGUID, obj.PatientGUID, type);
                        ret = SendSMS(aPhone, aMessage, messageID);
                        if (ret >= 0)
                            System.Windows.Forms.MessageBox.Show("SMS message is sent.", "Information",
                              System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        else
                        {
                            obj.FailToSend = true;
                            ret = -1;
                            // Only marks a saved record as failed: SaveSMS must have returned an ID
                            // greater than zero for it.
                            if (UpdateSMSStatus != null && SaveSMS != null && type != string.Empty && messageID > 0)
                                UpdateSMSStatus(messageID, false);
                        }
                    }
                    // Runs for immediate and scheduled messages alike, so a failed immediate send
                    // is also passed on, with FailToSend set.
                    if (SaveScheduledSMS != null && obj != null)
                        SaveScheduledSMS(aPhone, aMessage, fc.ScheduleDate, obj.PatientGUID, obj.Patient, obj.FailToSend);

                    return ret;
                }
                return -1;
            }
            catch (Exception ex)
            {
                GeneralUtils.ShowErrorMessage(ex.Message, eErrroLevel.Error);
                return -1;
            }
        }



        /// <summary>
        /// Checks the username before the password, so only the first empty one is reported;
        /// MessageSentLog keeps that text for callers.
        /// </summary>
        public bool ValidateConnectionDetails()
        {
            if (string.IsNullOrEmpty(UserName))
            {
                MessageSentLog = "Empty username ";
                if (ShowMessage)
                    System.Windows.Forms.MessageBox.Show("You must specify a username", "Error",
                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                return false;
            }
            else if (string.IsNullOrEmpty(Password))
            {
                MessageSentLog = "Empty password";
                if (ShowMessage)
                    System.Windows.Forms.MessageBox.Show("You must specify a password", "Error",
                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, MessageSentLog);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike ValidateConnectionDetails, this needs only a username; the password is not
        /// checked.
        /// </summary>
        public bool CanSMS()
        {
            bool canSMS = !string.IsNullOrEmpty(UserName);
            if (!canSMS)
            {
                var msg = "Please go to Settings - Global Options - Email/SMS then setup a SMS account.";
                if (ShowMessage)
                    GeneralUtils.ShowInformationMessage(msg, "Information");

                MessageController.Settings.Logger.WriteLine(LogEntryType.Information, "Empty username " + msg);
            }
            return canSMS;
        }

    }
}
