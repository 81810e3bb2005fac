/*
 * Runs the built program as a separate process against a config file in a fresh temporary folder,
 * then checks its exit code, its printed text and the config left on disk. Run handles setup and
 * capture for both tests. The fact checks that a hidden AppsPanel is made visible, other panels
 * are left alone and a running host process exits. The theory checks three cases where the file
 * must stay byte for byte as it was.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CCAppFix.Tests
{
    public class ProgramTests
    {
        // On Linux the program's fixed Windows path is one relative file name in its working folder.
        const string ConfigName = @"C:\Program Files (x86)\Common Files\Adobe\OOBE\Configs\ServiceConfig.xml";

        // Runs the built program as its own process in a fresh folder holding the given config (none if null),
        // with standard input closed; returns its exit code, what it printed and the config afterwards.
        static (int Code, string Output, string Config) Run(string config)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, ConfigName);
            if (config != null) File.WriteAllText(path, config);
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "CCAppFix.dll"))
            {
                WorkingDirectory = Path.GetDirectoryName(path),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var program = Process.Start(info);
            // Closing input right away means any read by the program gets end of stream instead of
            // waiting on the test.
            program.StandardInput.Close();
            // Output is read to the end before waiting, so the program cannot stall on a full
            // output pipe.
            var output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();
            return (program.ExitCode, output, File.Exists(path) ? File.ReadAllText(path) : null);
        }

        [Fact]
        public void ShowsAppsPanelAndClosesHost()
        {
            // The host is started from the repository's stubs folder relative to the test build
            // output, and must already be running when the program starts.
            using var host = Process.Start(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AdobeCreativeCloud"));
            try
            {
                var (code, output, config) = Run("<config><panel><name>AppsPanel</name><visible>false</visible></panel>"
                    + "<panel><name>OtherPanel</name><visible>false</visible></panel></config>");
                Assert.Equal(0, code);
                Assert.Contains("will need to be reopened", output);
                var panels = XDocument.Parse(config).Root.Elements("panel").ToList();
                // Only the panel named AppsPanel changes, even though both panels start hidden.
                Assert.Equal("true", panels[0].Element("visible").Value);
                Assert.Equal("false", panels[1].Element("visible").Value);
                // The program is expected to close the host within five seconds; the finally block
                // still kills it if it does not.
                Assert.True(host.WaitForExit(5000));
            }
            finally
            {
                host.Kill();
            }
        }

        [Theory]
        [InlineData("<config><panel><name>AppsPanel</name><visible>true</visible></panel></config>", 0, "already set up")]
        [InlineData(null, 1, "Failed to find config file")]
        [InlineData("<config><panel><name>AppsPanel</name></panel></config>", 3, "Failed to find node")]
        public void LeavesConfigUnchanged(string config, int expectedCode, string expectedOutput)
        {
            var (code, output, after) = Run(config);
            Assert.Equal(expectedCode, code);
            Assert.Contains(expectedOutput, output);
            // In the null case this also checks that no config file was created.
            Assert.Equal(config, after);
        }
    }
}
