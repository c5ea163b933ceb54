using System.Collections.Generic;
using System.IO;

namespace Indigo.Framework.IO
{
    /// <summary>
    /// Writes log lines to a StreamWriter; after Close, the next Write reopens it through Reopen.
    /// </summary>
    public abstract class Logger
    {
        protected StreamWriter logWriter;
        private bool autoFlush;
        private bool filterDuplicateWarnings;
        private HashSet<string> warnings = new HashSet<string>();

        protected Logger(StreamWriter logWriter, bool autoFlush, bool filterDuplicateWarnings)
        {
            this.logWriter = logWriter;
            this.autoFlush = autoFlush;
            this.filterDuplicateWarnings = filterDuplicateWarnings;
            logWriter.AutoFlush = autoFlush;
        }

        /// <summary>
        /// Sets logWriter to a new writer after Close.
        /// </summary>
        protected abstract void Reopen();

        /// <summary>
        /// Writes one line, prefixed with its type. With filterDuplicateWarnings, a warning already
        /// written is skipped.
        /// </summary>
        public void Write(LogType type, string message)
        {
            if (type == LogType.Warning && filterDuplicateWarnings && !warnings.Add(message))
                return;
            if (logWriter == null)
                Reopen();
            logWriter.WriteLine(type + ": " + message);
        }

        public void Close()
        {
            if (logWriter != null)
            {
                logWriter.Close();
                logWriter = null;
            }
        }

        public bool AutoFlush
        {
            get { return autoFlush; }
        }
    }
}
