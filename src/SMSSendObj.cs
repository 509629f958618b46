using System;

namespace Talmevik.Common
{
    /// <summary>
    /// What a send through the dialog is about: the record and patient it belongs to, the text
    /// and number sent, and whether it failed.
    /// </summary>
    public class SMSSendObj
    {
        public string Message { set; get; }
        public string Mobile { set; get; }
        public Guid ObjectGUID { set; get; }
        public Guid? PatientGUID { set; get; }
        public string Patient { set; get; }
        public bool FailToSend { set; get; }

        /// <summary>
        /// Replaces the bookmarks in a message text; the dialog shows the text it returns.
        /// </summary>
        public Func<string, string> CoreBookmarks { set; get; }
    }
}
