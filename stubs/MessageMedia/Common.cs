// Stand-in for the MessageMedia SDK (no registry serves it): the account, settings and logger
// types that the library uses.
using System;
using System.IO;
using MessageMedia.Diagnostics;

namespace MessageMedia.Common
{
    public enum Countries { Australia }

    public enum PhoneNumberValidity { Invalid, Valid, IsMobile, IsLandline }

    /// <summary>
    /// The gateway account: credentials, the country that local numbers belong to, and the credits
    /// last read from the gateway.
    /// </summary>
    public class Account
    {
        public string User { set; get; }
        public string Password { set; get; }
        public Countries Country { set; get; }
        public int Balance { set; get; }
    }

    public class ProxySettings
    {
        public bool UseProxy { set; get; }
        public string HostName { set; get; }
        public int Port { set; get; }
        public bool UseDefaultCredentials { set; get; }
        public string UserName { set; get; }
        public string Password { set; get; }
        public string Domain { set; get; }
    }

    public class Settings
    {
        public Logger Logger { set; get; } = new Logger(null);
        public ProxySettings Proxy { set; get; } = new ProxySettings();
    }
}

namespace MessageMedia.Diagnostics
{
    public enum LogType { File }

    public enum LogEntryType { Information, TestResult, Error }

    public enum LogVerbosity { All }

    /// <summary>
    /// Writes time-stamped lines with their entry type to a file, or to standard error when it
    /// has no file.
    /// </summary>
    public class Logger
    {
        private readonly string _path;

        public static LogVerbosity Verbosity { set; get; }

        public Logger(string path)
        {
            _path = path;
        }

        public static Logger CreateLogger(LogType type, string path)
        {
            return new Logger(path);
        }

        public void WriteLine(LogEntryType type, string text)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, type, text);
            if (_path == null)
                Console.Error.WriteLine(line);
            else
                File.AppendAllText(_path, line + Environment.NewLine);
        }

        public void WriteException(Exception ex)
        {
            WriteLine(LogEntryType.Error, ex.ToString());
        }
    }
}
