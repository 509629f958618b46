// Stand-in for the MessageMedia SDK (no registry serves it): the controller, which talks HTTP to
// the gateway at the base URL in the MESSAGEMEDIA_GATEWAY environment variable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MessageMedia.Common;
using MessageMedia.Events;
using MessageMedia.Gateway.ActionResult;
using MessageMedia.Voice;

namespace MessageMedia.Messaging
{
    public static class MessageController
    {
        public static Account UserAccount { set; get; } = new Account();
        public static Settings Settings { set; get; } = new Settings();
        public static List<MessageOut> Outbox { get; } = new List<MessageOut>();

        public static event CheckRepliesCompleteEventHandler CheckRepliesComplete;
        public static event CheckCreditCompleteEventHandler CheckCreditComplete;
        public static event ConfirmRepliesCompleteEventHandler ConfirmRepliesComplete;
        public static event ErrorThrownEventHandler ErrorThrown;

        #region Numbers and queue

        /// <summary>
        /// Checks an Australian or international number; valid gets it in its +country form.
        /// </summary>
        public static PhoneNumberValidity PhoneNumberIsValid(string number, out string valid)
        {
            valid = Regex.Replace(number ?? string.Empty, @"[\s\-()]", string.Empty);
            Match local = Regex.Match(valid, @"^(?:\+?61|0)([23478]\d{8})$");
            if (local.Success)
            {
                valid = "+61" + local.Groups[1].Value;
                return valid[3] == '4' ? PhoneNumberValidity.IsMobile : PhoneNumberValidity.IsLandline;
            }
            return Regex.IsMatch(valid, @"^\+(?!61)\d{8,15}$") ? PhoneNumberValidity.Valid : PhoneNumberValidity.Invalid;
        }

        public static void AddToQueue(MessageOut message)
        {
            Outbox.Add(message);
        }

        #endregion

        #region Gateway calls

        public static bool TestConnection()
        {
            return TestProxy(new ProxySettings());
        }

        public static bool TestProxy(ProxySettings proxy)
        {
            string answer;
            try
            {
                return Call("ping", null, null, proxy, out answer);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// False when the gateway refuses the credentials; on success account.Balance holds the
        /// credits.
        /// </summary>
        public static bool TestAccount(Account account, ProxySettings proxy)
        {
            string answer;
            if (!Call("balance", account, null, proxy, out answer))
                return false;
            account.Balance = int.Parse(answer);
            return true;
        }

        /// <summary>
        /// Sends the whole outbox with the account's credentials and empties it.
        /// </summary>
        public static SendMessagesResult SendMessagesSynchronous()
        {
            var result = new SendMessagesResult { Messages = new List<MessageOut>(Outbox) };
            Outbox.Clear();
            var body = new StringBuilder();
            foreach (MessageOut message in result.Messages)
                body.AppendFormat("{0}\t{1}\t{2}\t{3}\n", message is VoiceMessage ? "Voice" : "SMS",
                    message.PhoneNumber, message.MessageID, Uri.EscapeDataString(message.MessageText));
            Run("send", body.ToString(), result);
            return result;
        }

        /// <summary>
        /// Asks for replies and unconfirmed delivery reports and raises CheckRepliesComplete.
        /// </summary>
        public static void CheckReplies()
        {
            var e = new CheckRepliesCompleteEventArgs { Messages = new MessageList(), DeliveryReports = new MessageList() };
            string answer = Run("replies", null, e);
            if (e.Success)
                foreach (string line in answer.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] field = line.Split('\t');
                    e.DeliveryReports.Add(new DeliveryReport
                    {
                        MessageID = int.Parse(field[0]),
                        PhoneNumber = field[1],
                        Status = (DeliveryStatus)Enum.Parse(typeof(DeliveryStatus), field[2]),
                        Received = DateTime.Parse(field[3], null, System.Globalization.DateTimeStyles.RoundtripKind)
                    });
                }
            if (CheckRepliesComplete != null) CheckRepliesComplete(null, e);
        }

        /// <summary>
        /// Confirms the replies and reports last checked, so the gateway drops them.
        /// </summary>
        public static void ConfirmReplies()
        {
            var e = new ConfirmRepliesCompleteEventArgs();
            Run("confirm", null, e);
            if (ConfirmRepliesComplete != null) ConfirmRepliesComplete(null, e);
        }

        public static void CheckCredit()
        {
            var e = new CheckCreditCompleteEventArgs();
            string answer = Run("balance", null, e);
            if (e.Success)
                e.Balance = UserAccount.Balance = int.Parse(answer);
            if (CheckCreditComplete != null) CheckCreditComplete(null, e);
        }

        /// <summary>
        /// One call with the account and proxy settings; sets the result's Success, and its
        /// Exception to the gateway's reason or the network error. Returns the gateway's answer.
        /// </summary>
        private static string Run(string action, string body, GatewayResult result)
        {
            string answer = null;
            try
            {
                result.Success = Call(action, UserAccount, body, Settings.Proxy, out answer);
                if (!result.Success)
                    result.Exception = new Exception(answer);
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return answer;
        }

        /// <summary>
        /// Posts body to the gateway; true when it accepts, false with its reason when it refuses.
        /// A network failure raises ErrorThrown and is thrown.
        /// </summary>
        private static bool Call(string action, Account account, string body, ProxySettings proxy, out string answer)
        {
            try
            {
                string gateway = Environment.GetEnvironmentVariable("MESSAGEMEDIA_GATEWAY");
                if (string.IsNullOrEmpty(gateway))
                    throw new WebException("No gateway: MESSAGEMEDIA_GATEWAY is not set.", WebExceptionStatus.NameResolutionFailure);
                if (account != null)
                    action += "?user=" + Uri.EscapeDataString(account.User ?? string.Empty)
                        + "&password=" + Uri.EscapeDataString(account.Password ?? string.Empty);
                var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(gateway), action));
                request.Proxy = proxy.UseProxy ? new GatewayProxy(proxy) : null;
                request.Method = "POST";
                request.Timeout = 15000;
                byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = ex.Response;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                    return ((HttpWebResponse)response).StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception ex)
            {
                if (ErrorThrown != null) ErrorThrown(null, new ErrorThrownEventArgs { Ex = ex });
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Sends every request through the proxy, loopback included, which Mono's WebProxy would
        /// send direct.
        /// </summary>
        private class GatewayProxy : IWebProxy
        {
            private readonly Uri _address;

            public GatewayProxy(ProxySettings settings)
            {
                _address = new UriBuilder("http", settings.HostName, settings.Port).Uri;
                Credentials = settings.UseDefaultCredentials ? CredentialCache.DefaultCredentials
                    : new NetworkCredential(settings.UserName, settings.Password, settings.Domain);
            }

            public ICredentials Credentials { set; get; }

            public Uri GetProxy(Uri destination)
            {
                return _address;
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }
    }
}
