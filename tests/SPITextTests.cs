/*
 * Tests SPIBaseSource's message text. It covers lookup by string key in the current UI culture or
 * a given culture, numbered messages with arguments, and English copies of localized messages in
 * the log. Each test runs inside InUICulture, which sets the UI culture and restores it
 * afterwards.
 */
using System.Globalization;
using Xunit;

namespace SPIStdBaseWLib.Tests
{
    public class SPITextTests
    {
        /// <summary>
        /// English text of message 3, used to build expected strings.
        /// </summary>
        private const string Msg3 = "Attempt to change instance of SPIBase from Instance={0} to {1} ignored.";

        private static void InUICulture(string Name, System.Action Action)
        {
            CultureInfo Saved = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(Name);
            try
            {
                Action();
            }
            finally
            {
                // Restored in finally so a failed assertion cannot leave another culture set for
                // later tests.
                CultureInfo.CurrentUICulture = Saved;
            }
        }

        [Fact]
        public void MsgIsLookedUpInTheUICultureOrTheCultureGiven()
        {
            InUICulture("en-US", () =>
            {
                Assert.True(SPIBaseSource.SPI_MsgEnabled);
                Assert.Equal("The Computer Name cannot be altered for the local machine.", SPIBaseSource.SPI_Msg("1"));
                // An unknown key gives "Undefined Msg: " followed by the key.
                Assert.Equal("Undefined Msg: 99", SPIBaseSource.SPI_Msg("99"));
                Assert.Equal("Der Domänenname des lokalen Computers kann nicht geändert werden."
                    , SPIBaseSource.SPI_Msg("2", new CultureInfo("de-DE")));
                // A culture with no text of its own gets the English text, as fr-FR shows.
                Assert.Equal("The Domain Name cannot be altered for the local machine."
                    , SPIBaseSource.SPI_Msg("2", new CultureInfo("fr-FR")));
            });
        }

        [Fact]
        public void MsgNumberFillsPlaceholdersAppendsInsertsOrFillsWhatItCan()
        {
            InUICulture("en-US", () =>
            {
                Assert.Equal(string.Format(Msg3, "a", "b"), SPIBaseSource.SPI_Msg(3, "a", "b"));
                // Message 1 has no placeholders, so extra arguments are appended, each after a
                // space.
                Assert.Equal("The Computer Name cannot be altered for the local machine. x y", SPIBaseSource.SPI_Msg(1, "x", "y"));
                // A placeholder with no argument is left in place.
                Assert.Equal(Msg3.Replace("{0}", "a"), SPIBaseSource.SPI_Msg(3, "a"));
                Assert.Equal("Undefined Msg: 99", SPIBaseSource.SPI_Msg(99));
            });
        }

        [Fact]
        public void NonEnglishMsgLogsItsEnglishEquivalent()
        {
            SPIBaseSourceTests.NewActiveSPI();
            InUICulture("de-DE", () =>
            {
                Assert.Equal("Versuch, die Instanz von SPIBase von Instanz=a auf b zu ändern, wurde ignoriert."
                    , SPIBaseSource.SPI_Msg(3, "a", "b"));
                Assert.Equal("Der Computername des lokalen Computers kann nicht geändert werden.", SPIBaseSource.SPI_Msg("1"));
            });
            string Log = SPIBaseSourceTests.ReadLog();
            // The log holds the English form of the formatted message, and "SPI_Msg key=English
            // text" for a string key.
            Assert.Contains(string.Format(Msg3, "a", "b"), Log);
            Assert.Contains("SPI_Msg 1=The Computer Name cannot be altered for the local machine.", Log);
        }
    }
}
