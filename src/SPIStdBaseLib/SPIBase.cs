/*
 * Holds a program's identity and its log, and records errors. The identity is the product, a debug
 * flag and a random instance Guid. The constructor places the log file in the application folder
 * and gives it a header line. SPI_ErrAttach wraps an exception in an SPIException, keeps it for
 * the current thread, buffers its text and stack trace in the log, and can rethrow it.
 */
using System;
using System.Threading;

namespace SPIStdBaseLib
{
    public class SPIBase
    {
        public enum ProductIds
        {
            Unknown,
            SL5,
            SyncLockAdmin5,
            SS7,
            SSExportFilterApp,
            SSAdmin7,
            SSSource,
            JetTest,
            SSServiceProcess7,
            SS8,
            SSExportFilterApp8,
            SSHelper8,
            SSSource8,
            SSSourceD,
            SSProfLock8,
            SS9,
            SSDemo9,
            SSD9,
            SSExportFilterApp9,
            SSHelper9,
            SSGS8,
            SSGSD,
            SSGSMFT,
            SSCentral9
        }

        public enum SPIProgramIds
        {
            Unknown
        }

        public enum EventSeverity
        {
            Unknown,
            Severe
        }

        public enum EventCategory
        {
            Unknown
        }

        /// <summary>
        /// One slot per thread, so each thread sees only the last error attached on that thread,
        /// and a new thread reads null.
        /// </summary>
        private readonly ThreadLocal<SPIException> m_ThreadException = new ThreadLocal<SPIException>();

        public Guid InstanceId { get; } = Guid.NewGuid();
        public ProductIds SPI_ProductId { get; }
        public bool DebugMode { get; }
        public SPILog cSPILog { get; }

        public SPIException SPI_ThreadException
        {
            get
            {
                return m_ThreadException.Value;
            }
        }

        public SPIBase(string Name
            , ProductIds ProductId
            , string ProductVersion
            , string FileVersion
            , bool DebugMode
            , SPIProgramIds ProgramId)
        {
            SPI_ProductId = ProductId;
            this.DebugMode = DebugMode;
            // Name "SPI" gives BaseDirectory + "SPI.log", and the header joins name, product
            // version, file version and instance id with single spaces.
            cSPILog = new SPILog(SPI_GetAppPath() + Name + ".log"
                , string.Join(" ", Name, ProductVersion, FileVersion, InstanceId));
        }

        public string SPI_GetAppPath()
        {
            return AppContext.BaseDirectory;
        }

        public static string StackTrace(bool NeedFileInfo, int SkipFrames)
        {
            // One is added to SkipFrames so this method's own frame is left out, so a caller
            // passing 0 gets a trace starting at itself.
            return new System.Diagnostics.StackTrace(SkipFrames + 1, NeedFileInfo).ToString();
        }

        public void SPI_ErrAttach(int ErrNumber
            , string Desc
            , bool ReRaise
            , int ErrLine
            , bool ShowUser
            , EventSeverity Severity
            , EventCategory Category
            , Exception Exception
            , string Suffix)
        {
            SPIException Inner = Exception as SPIException;
            // An unknown severity takes the inner SPIException's severity, so wrapping a Severe
            // error keeps it Severe.
            if (Severity == EventSeverity.Unknown && Inner != null)
            {
                Severity = Inner.EventSeverity;
            }
            // Parts are joined with no separator: Desc "Desc: ", message "boom" and Suffix "
            // (suffix)" give "Desc: boom (suffix)".
            SPIException Result = new SPIException(Desc + Exception.Message + Suffix, Severity, Category, Exception);
            m_ThreadException.Value = Result;
            // An exception that was never thrown has a null StackTrace, so the current trace is
            // used instead. Flush is false, so the text is only buffered.
            cSPILog.InsertMsg(Result.Message
                    + Environment.NewLine
                    + (Exception.StackTrace ?? StackTrace(true, 1))
                , true
                , false);
            // The thread slot is set before the throw, so the raised exception is also what
            // SPI_ThreadException returns.
            if (ReRaise)
            {
                throw Result;
            }
        }
    }
}
