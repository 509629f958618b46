// Stand-in for the MessageMedia SDK (no registry serves it): messages, delivery reports and the
// results that the controller hands back.
using System;
using System.Collections.Generic;
using MessageMedia.Messaging;

namespace MessageMedia.Messaging
{
    public enum DeliveryStatus { Pending, Delivered }

    public abstract class Message
    {
        public string PhoneNumber { set; get; }
        public string MessageText { set; get; }
        public int MessageID { set; get; }
    }

    public class MessageList : List<Message> { }

    /// <summary>
    /// A message to send; the stand-in sends at once, whatever delay it is given.
    /// </summary>
    public abstract class MessageOut : Message
    {
        protected MessageOut(string phoneNumber, string messageText, int delay, int messageID)
        {
            PhoneNumber = phoneNumber;
            MessageText = messageText;
            MessageID = messageID;
        }

        public DeliveryStatus DeliveryStatus { set; get; }
        public DateTime DeliveryTime { set; get; }
    }

    public class DeliveryReport : Message
    {
        public DeliveryStatus Status { set; get; }
        public DateTime Received { set; get; }
    }
}

namespace MessageMedia.SMS
{
    public class SMSMessage : MessageOut
    {
        public SMSMessage(string phoneNumber, string messageText, int delay, int messageID)
            : base(phoneNumber, messageText, delay, messageID) { }
    }
}

namespace MessageMedia.Voice
{
    public class VoiceMessage : MessageOut
    {
        public VoiceMessage(string phoneNumber, string messageText, int delay, int messageID)
            : base(phoneNumber, messageText, delay, messageID) { }
    }
}

namespace MessageMedia.Gateway.ActionResult
{
    /// <summary>
    /// The outcome of one gateway call; Exception holds the gateway's reason or the network error.
    /// </summary>
    public class GatewayResult : EventArgs
    {
        public bool Success { set; get; }
        public Exception Exception { set; get; }
    }

    public class SendMessagesResult : GatewayResult
    {
        public List<MessageOut> Messages { set; get; }
    }
}

namespace MessageMedia.Events
{
    using MessageMedia.Gateway.ActionResult;

    public class CheckRepliesCompleteEventArgs : GatewayResult
    {
        public MessageList Messages { set; get; }
        public MessageList DeliveryReports { set; get; }
    }

    public class CheckCreditCompleteEventArgs : GatewayResult
    {
        public int Balance { set; get; }
    }

    public class ConfirmRepliesCompleteEventArgs : GatewayResult { }

    public class ErrorThrownEventArgs : EventArgs
    {
        public Exception Ex { set; get; }
    }

    public delegate void CheckRepliesCompleteEventHandler(object sender, CheckRepliesCompleteEventArgs e);
    public delegate void CheckCreditCompleteEventHandler(object sender, CheckCreditCompleteEventArgs e);
    public delegate void ConfirmRepliesCompleteEventHandler(object sender, ConfirmRepliesCompleteEventArgs e);
    public delegate void ErrorThrownEventHandler(object sender, ErrorThrownEventArgs e);
}
