/*
 * Runs one pass of the library against a gateway, using the user, password and phone from the
 * three command-line arguments. It sets console hooks for the message records, tests the
 * connection and sends one bookmarked text through the dialog. It then checks replies, confirms
 * them and reads the credits. The hooks are static on SMSClass, so they are set before the first
 * send.
 */
using System;
using System.IO;
using MessageMedia.Messaging;
using Talmevik.Common;

namespace Example
{
    /// <summary>
    /// Does a host program's part: sets up the account, the log and the record hooks, tests the
    /// connection, sends one message through the dialog, then checks replies and credits.
    /// Usage: Example.exe USER PASSWORD PHONE
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string log = Path.Combine(Path.GetTempPath(), "talmevik-sms.log");
            var sms = new SMSMediaClass { UserName = args[0], Password = args[1], LogFilePath = log };
            int lastID = 0;
            // The hook counts in lastID and gives back 1, 2, 3 and so on as record IDs.
            SMSClass.SaveSMS = (phone, text, direction, objectGUID, patientGUID, type) =>
            {
                Console.WriteLine("SaveSMS: {0} \"{1}\" {2} -> record {3}", phone, text, type, ++lastID);
                return lastID;
            };
            SMSClass.UpdateSMSStatus = (id, sent) => Console.WriteLine("UpdateSMSStatus: record {0} sent={1}", id, sent);
            SMSClass.SaveScheduledSMS = (phone, text, date, patientGUID, patient, failed) =>
            {
                Console.WriteLine("SaveScheduledSMS: {0} \"{1}\" at {2} for {3}, failed={4}", phone, text, date, patient, failed);
                return true;
            };

            Console.WriteLine("TestConnection: {0}, credits {1}", sms.TestConnection(), sms.MessageCredits);
            var obj = new SMSSendObj { ObjectGUID = Guid.NewGuid(), PatientGUID = Guid.NewGuid(), Patient = "Jane Citizen" };
            // The bookmark function turns the text into "Hello Jane Citizen, see you tomorrow at
            // 9:00.".
            long result = sms.SendSMS(args[2], obj, "Hello [Patient], see you tomorrow at 9:00.", "SMS",
                text => text.Replace("[Patient]", obj.Patient));
            Console.WriteLine("SendSMS: {0}; MessageSentLog: {1}; credits {2}", result, sms.MessageSentLog, sms.MessageCredits);

            MessageController.CheckReplies();
            MessageController.ConfirmReplies();
            MessageController.CheckCredit();
            Console.WriteLine("Credits after CheckCredit: {0}", sms.MessageCredits);
            Console.WriteLine("Log file: {0}", log);
            sms.Dispose();
        }
    }
}
