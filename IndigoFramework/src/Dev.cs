using System;

using Indigo.Framework.IO;

namespace Indigo.Framework
{
    /// <summary>
    /// Developer output: each line goes to the console and to the registered Logger, if any.
    /// </summary>
    public static class Dev
    {
        public static Logger Logger { get; set; }

        public static void WriteLine(string message)
        {
            WriteLine(LogType.Info, message);
        }

        /// <summary>
        /// The format is applied only when there are arguments, so a message without any may hold
        /// braces.
        /// </summary>
        public static void WriteLine(LogType type, string format, params object[] args)
        {
            string message = args.Length > 0 ? string.Format(format, args) : format;
            Console.WriteLine(type + ": " + message);
            if (Logger != null)
                Logger.Write(type, message);
        }
    }
}
