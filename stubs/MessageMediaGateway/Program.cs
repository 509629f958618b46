// Stand-in for the MessageMedia gateway server: an HTTP listener on 127.0.0.1 that checks
// accounts, takes credits for sent messages and keeps their delivery reports until confirmed.
// Usage: MessageMediaGateway.exe PORT USER:PASSWORD:CREDITS [USER:PASSWORD:CREDITS ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace MessageMediaGateway
{
    public static class Program
    {
        private class Account
        {
            public string Password;
            public int Credits;
            public List<string> Reports = new List<string>();
            public int ReportsChecked;
        }

        public static void Main(string[] args)
        {
            var accounts = new Dictionary<string, Account>();
            for (int i = 1; i < args.Length; i++)
            {
                string[] part = args[i].Split(':');
                accounts[part[0]] = new Account { Password = part[1], Credits = int.Parse(part[2]) };
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Gateway stand-in listening on http://127.0.0.1:{0}/", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer = "OK";
                int status = Answer(context.Request, accounts, ref answer);
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        private static int Answer(HttpListenerRequest request, Dictionary<string, Account> accounts, ref string answer)
        {
            string action = request.Url.AbsolutePath.Trim('/');
            string body = new StreamReader(request.InputStream).ReadToEnd();
            Account account;
            if (action == "ping")
                return 200;
            if (!accounts.TryGetValue(request.QueryString["user"] ?? string.Empty, out account)
                || account.Password != request.QueryString["password"])
            {
                answer = "Invalid username or password.";
                return 401;
            }
            switch (action)
            {
                case "balance":
                    answer = account.Credits.ToString();
                    return 200;
                case "replies":
                    // No handsets answer here, so only delivery reports come back.
                    answer = string.Join("\n", account.Reports);
                    account.ReportsChecked = account.Reports.Count;
                    return 200;
                case "confirm":
                    account.Reports.RemoveRange(0, account.ReportsChecked);
                    account.ReportsChecked = 0;
                    return 200;
                case "send":
                    string[] messages = body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (messages.Length > account.Credits)
                    {
                        answer = string.Format("Not enough credits: {0} messages, {1} credits.", messages.Length, account.Credits);
                        return 402;
                    }
                    foreach (string message in messages)
                    {
                        // Kind, number, message ID and escaped text, tab-separated.
                        string[] field = message.Split('\t');
                        account.Credits--;
                        Console.WriteLine("{0} to {1}, message ID {2}: {3}", field[0], field[1], field[2], Uri.UnescapeDataString(field[3]));
                        account.Reports.Add(string.Join("\t", field[2], field[1], "Delivered", DateTime.Now.ToString("o")));
                    }
                    return 200;
            }
            answer = "Unknown call.";
            return 404;
        }
    }
}
