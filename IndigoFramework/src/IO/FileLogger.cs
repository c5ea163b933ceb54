/*
 * Logger that writes to a file through a StreamWriter; Reopen builds a new appending writer on the
 * same path and copies the AutoFlush setting to it.
 */
using System.IO;

namespace Indigo.Framework.IO
{
    public class FileLogger : Logger
    {
        string file;

        /// <summary>
        /// These defaults overwrite any existing file.
        /// </summary>
        public FileLogger(string file)
            : this(file, true, true, false)
        {

        }

        public FileLogger(string file, bool autoFlush, bool filterDuplicateWarnings, bool append)
            : base(new StreamWriter(file, append), autoFlush, filterDuplicateWarnings)
        {
            this.file = file;
        }

        protected override void Reopen()
        {
            logWriter = new StreamWriter(file, true);
            logWriter.AutoFlush = AutoFlush;
        }
    }
}
