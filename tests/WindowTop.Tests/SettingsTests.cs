/*
 * Tests how Settings reads the INI file: toolbar buttons, the glass feature, the arrow position
 * mode, the black or white list, and each process's arrow position, which is written back only in
 * update-file mode. Each test writes a temporary file and initialises the static Settings from it.
 */
using System.IO;
using WindowTop.UI;
using WindowTopUI.Logic;
using Xunit;

// Settings is static and the pipe tests use fixed pipe names, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowTop.Tests
{
    public class SettingsTests
    {
        static string WriteIni(string text)
        {
            // Each call makes a new temp file, so no test reads another test's INI.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        static void Load(string text)
        {
            Settings.Init(WriteIni(text));
        }

        /// <summary>
        /// Names map in order to buttons, unknown ones are skipped and a repeat counts once, aero
        /// giving Glass; a list with no known name falls back to all five.
        /// </summary>
        [Theory]
        [InlineData("set_dark,bogus,opacity,set_dark,aero", new[] { ToolbarMenuButtons.SetDark, ToolbarMenuButtons.Opacity, ToolbarMenuButtons.Glass })]
        [InlineData("", new[] { ToolbarMenuButtons.SetDark, ToolbarMenuButtons.Shrink, ToolbarMenuButtons.SetTop, ToolbarMenuButtons.Opacity, ToolbarMenuButtons.Glass })]
        [InlineData("bogus,other", new[] { ToolbarMenuButtons.SetDark, ToolbarMenuButtons.Shrink, ToolbarMenuButtons.SetTop, ToolbarMenuButtons.Opacity, ToolbarMenuButtons.Glass })]
        public void MenuButtonsAreMappedInOrderWithoutRepeatsOrFallBackToAllFive(string names, ToolbarMenuButtons[] expected)
        {
            Load("[ToolBar]\nMenuButtons=" + names + "\n");

            Assert.Equal(expected, Settings.ToolBar.MenuButtons);
            // Glass stays off unless the file turns it on.
            Assert.False(Settings.ProFeatures.Glass);
        }

        [Fact]
        public void GlassIsOnWhenTheFileTurnsItOn()
        {
            // SmartAero=1 under ProFeatures is what turns Glass on.
            Load("[ProFeatures]\nSmartAero=1\n");

            Assert.True(Settings.ProFeatures.Glass);
        }

        [Theory]
        [InlineData("3", ToolbarArrowPosMode.Right)]
        [InlineData("7", ToolbarArrowPosMode.Center)]
        [InlineData("0", ToolbarArrowPosMode.Center)]
        public void ArrowPosModeFallsBackToCenterOutOfRange(string value, ToolbarArrowPosMode expected)
        {
            // 3 reads as Right, while 7 and 0 both fall back to Center.
            Load("[Arrow]\nPosMode=" + value + "\n");

            Assert.Equal(expected, Settings.ToolBar.ArrowPosMode);
        }

        [Fact]
        public void BlackListIgnoresListedProcessesAndWhiteListAllOthers()
        {
            // Entries are split on |; with no BlackListFlag the list is a black list, so listed
            // a.exe is ignored and unlisted c.exe is not.
            string path = WriteIni("[Other]\nWhiteBlackList=a.exe|b.exe\n");
            Settings.Init(path);
            Assert.True(Settings.BlacklistSettings.ShouldBeIgnored("a.exe"));
            Assert.False(Settings.BlacklistSettings.ShouldBeIgnored("c.exe"));

            // A reload reads the changed file and keeps nothing of the old list.
            File.WriteAllText(path, "[Other]\nWhiteBlackList=c.exe\nBlackListFlag=0\n");
            Settings.ReloadSettings();
            Assert.False(Settings.BlacklistSettings.IsListed("b.exe"));
            // BlackListFlag=0 makes it a white list: c.exe, now listed, is kept and a.exe,
            // unlisted, is ignored.
            Assert.False(Settings.BlacklistSettings.ShouldBeIgnored("c.exe"));
            Assert.True(Settings.BlacklistSettings.ShouldBeIgnored("a.exe"));
        }

        [Fact]
        public void ArrowXPosIsReadAndWrittenBackOnlyInUpdateFileMode()
        {
            // A process's value holds entries joined by |@|; ArrowXPos=25 is read from the second.
            string path = WriteIni("[WindowsSettings]\nread.exe=Other=x|@|ArrowXPos=25\nappend.exe=A=1\n");
            Settings.Init(path);
            WindowSettings read = Settings.Windows.GetWindowSettings("read.exe");
            Assert.True(read.HaveArrowXpos);
            Assert.Equal(25, read.ArrowXPos);
            // A process with no entry has no arrow position.
            Assert.False(Settings.Windows.GetWindowSettings("none.exe").HaveArrowXpos);

            string before = File.ReadAllText(path);
            read.ArrowXPos = 30;
            // Outside update-file mode the new value stays in memory and the file is left as it
            // was.
            Assert.Equal(before, File.ReadAllText(path));

            read.UpdateFileMode = true;
            read.ArrowXPos = 40;
            WindowSettings append = Settings.Windows.GetWindowSettings("append.exe");
            append.UpdateFileMode = true;
            append.ArrowXPos = 120;

            // In update-file mode, read.exe's ArrowXPos is replaced in place and append.exe, which
            // had none, gets |@|ArrowXPos=120 added to its line.
            string written = File.ReadAllText(path);
            Assert.Contains("read.exe=Other=x|@|ArrowXPos=40", written);
            Assert.Contains("append.exe=A=1|@|ArrowXPos=120", written);

            Settings.Init(path);
            // After a fresh Init, a new WindowSettings for the name reads the written values back.
            Assert.Equal(40, new WindowSettings("read.exe").ArrowXPos);
            Assert.Equal(120, new WindowSettings("append.exe").ArrowXPos);
        }
    }
}
