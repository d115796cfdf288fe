/*
 * Buffers log messages per thread and appends them to one file when flushed. A header line is
 * written once, ahead of the first lines flushed. Nothing is buffered while LogIsActive is false,
 * and every buffer change and file write happens under m_Lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SPIStdBaseLib
{
    public class SPILog
    {
        private readonly object m_Lock = new object();
        private readonly ThreadLocal<List<string>> m_ThreadLines
            = new ThreadLocal<List<string>>(() => new List<string>(), true);
        private readonly string m_LogFile;
        private string m_Header;

        public bool LogIsActive { get; set; }

        internal SPILog(string LogFile, string Header)
        {
            m_LogFile = LogFile;
            m_Header = Header;
        }

        public void InsertMsg(string Msg, bool WriteMode, bool Flush)
        {
            if (!LogIsActive)
            {
                return;
            }
            lock (m_Lock)
            {
                m_ThreadLines.Value.Add(Msg);
                if (Flush)
                {
                    WriteLines(m_ThreadLines.Value);
                }
            }
        }

        public void FlushBufferedLinesAllThreads()
        {
            lock (m_Lock)
            {
                foreach (List<string> Lines in m_ThreadLines.Values)
                {
                    WriteLines(Lines);
                }
            }
        }

        private void WriteLines(List<string> Lines)
        {
            if (m_Header != null)
            {
                Lines.Insert(0, m_Header);
                // The header is cleared once it is inserted, so later flushes do not repeat it.
                m_Header = null;
            }
            File.AppendAllLines(m_LogFile, Lines);
            // Emptying the buffer after the append means the next flush writes only newer lines.
            Lines.Clear();
        }
    }
}
