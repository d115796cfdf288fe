/*
 * Tests the shared SPIBase held by SPIBaseSource. They check that it is built on demand, that
 * replacing it is refused, that attached errors stay per thread and are written to the log, the
 * application path in normal and debug mode, and that SPI_MsgToken throws. These tests share the
 * static cSPI, the SPI.log file and a cached path field, so test parallelization is turned off for
 * the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using SPIStdBaseLib;
using SPIStdBaseWLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SPIStdBaseWLib.Tests
{
    public class SPIBaseSourceTests
    {
        internal static readonly string LogFile = AppContext.BaseDirectory + "SPI.log";

        // A new shared SPIBase with its log active and a new log file.
        internal static SPIBase NewActiveSPI()
        {
            // Deleting the file first means each test reads only its own log lines.
            File.Delete(LogFile);
            // Clearing the instance makes the getter build a new one, whose log is named SPI.log.
            SPIBaseSource.cSPI = null;
            SPIBase Result = SPIBaseSource.cSPI;
            // A new log starts inactive, and InsertMsg drops messages until this is set.
            Result.cSPILog.LogIsActive = true;
            return Result;
        }

        internal static string ReadLog()
        {
            // A missing file reads as empty, as it is when nothing has been flushed yet.
            return File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";
        }

        [Fact]
        public void CSPIIsCreatedOnceAndRefusesAnotherInstance()
        {
            SPIBase SPI = NewActiveSPI();
            Assembly Library = typeof(MachineName).Assembly;
            SPIBase Other = new SPIBase("Other"
                , SPIBase.ProductIds.Unknown
                , ""
                , ""
                , false
                , SPIBase.SPIProgramIds.Unknown);

            // A different instance assigned while one exists is ignored, and the attempt is logged
            // and flushed.
            SPIBaseSource.cSPI = Other;

            Assert.Same(SPI, SPIBaseSource.cSPI);
            string[] Log = File.ReadAllLines(LogFile);
            // The first line is the header SPIBase's constructor builds from the library's
            // informational and file versions and the instance id.
            Assert.Equal(string.Join(" "
                    , "SPI"
                    , Library.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion
                    , Library.GetCustomAttribute<AssemblyFileVersionAttribute>().Version
                    , SPI.InstanceId)
                , Log[0]);
            Assert.StartsWith("Attempt to change instance of SPIBase from Instance=" + SPI.InstanceId
                + " to " + Other.InstanceId + " ignored.", Log[1]);
            // The third line holds the stack trace, which names this test. The setter's own frame
            // is left out.
            Assert.Contains(nameof(CSPIIsCreatedOnceAndRefusesAnotherInstance), Log[2]);
            Assert.DoesNotContain("set_cSPI", ReadLog());

            // Once the instance is cleared, the next assignment is accepted.
            SPIBaseSource.cSPI = null;
            SPIBaseSource.cSPI = Other;
            Assert.Same(Other, SPIBaseSource.cSPI);
        }

        [Fact]
        public void AssertErrAttachKeepsTheErrorPerThreadAndFlushesAllThreadsWhenSevere()
        {
            SPIBase SPI = NewActiveSPI();
            Exception Error = new InvalidOperationException("boom");

            SPIException Result = SPIBaseSource.SPI_AssertErrAttach(Error, "Desc: ", " (suffix)");

            Assert.Equal("Desc: boom (suffix)", Result.Message);
            Assert.Same(Error, Result.InnerException);
            Assert.Same(Result, SPI.SPI_ThreadException);
            // The error was only buffered, so nothing is in the file yet.
            Assert.Equal("", ReadLog());

            SPIException OtherThreadException = Result;
            // The other thread sees no error, because the slot is per thread, and its line goes
            // into that thread's own buffer.
            Thread Other = new Thread(() =>
            {
                OtherThreadException = SPI.SPI_ThreadException;
                SPI.cSPILog.InsertMsg("other thread line", true, false);
            });
            Other.Start();
            Other.Join();
            Assert.Null(OtherThreadException);

            SPIException Severe = new SPIException("disk gone"
                , SPIBase.EventSeverity.Severe
                , SPIBase.EventCategory.Unknown
                , null);
            // Attaching a Severe error makes the log hold the first error, the other thread's line
            // and this one, so all thread buffers were written.
            Result = SPIBaseSource.SPI_AssertErrAttach(Severe);

            Assert.Equal(SPIBase.EventSeverity.Severe, Result.EventSeverity);
            string Log = ReadLog();
            Assert.Contains("Desc: boom (suffix)", Log);
            Assert.Contains("other thread line", Log);
            Assert.Contains("disk gone", Log);

            // With ReRaise true the wrapped exception is thrown after it is stored.
            SPIException Raised = Assert.Throws<SPIException>(() => SPI.SPI_ErrAttach(0
                , ""
                , true
                , -1
                , false
                , SPIBase.EventSeverity.Unknown
                , SPIBase.EventCategory.Unknown
                , Error
                , ""));
            Assert.Same(Raised, SPI.SPI_ThreadException);
        }

        [Fact]
        public void AppPathIsTheProgramFolderOrInDebugModeTheProductsDevelopmentFolder()
        {
            // The private static cache is reached by reflection so that each read of AppPath
            // recomputes the path.
            FieldInfo CachedAppPath = typeof(SPIBaseSource).GetField("_AppPath", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                NewActiveSPI();
                CachedAppPath.SetValue(null, null);
                Assert.Equal(AppContext.BaseDirectory, SPIBaseSource.AppPath);

                SPIBaseSource.cSPI = null;
                // DebugMode true with product SSHelper8 makes AppPath a fixed development folder
                // instead of BaseDirectory.
                SPIBaseSource.cSPI = new SPIBase("SPI"
                    , SPIBase.ProductIds.SSHelper8
                    , ""
                    , ""
                    , true
                    , SPIBase.SPIProgramIds.Unknown);
                CachedAppPath.SetValue(null, null);
                Assert.Equal(@"c:\Vault\SureSync 8\Release\", SPIBaseSource.AppPath);
            }
            finally
            {
                // Reset in finally so later tests never see the debug path.
                CachedAppPath.SetValue(null, null);
            }
        }

        [Fact]
        public void MsgTokenRefusesEveryTokenOnAnUnsignedBuild()
        {
            // Both a zero token and a nonzero token with the flag false throw.
            Assert.ThrowsAny<Exception>(() => SPIBaseSource.SPI_MsgToken(0));
            Assert.ThrowsAny<Exception>(() => SPIBaseSource.SPI_MsgToken(0x1234567890abcdef, false));
        }
    }
}
