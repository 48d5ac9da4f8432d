// Stand-in for EAS.Loggers: a logger that appends lines to a text file in the program's folder.
using System;
using System.IO;

namespace EAS.Loggers
{
    public interface ILogger
    {
        void Info(string message);
    }

    public class TextLogger : ILogger
    {
        static readonly object sync = new object();

        public void Info(string message)
        {
            lock (sync)
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eas.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }

    public static class Logger
    {
        public static void Info(string message) { new TextLogger().Info(message); }
    }
}
