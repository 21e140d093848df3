/*
 * Opens the main window and checks that showing it finishes loading and starts the PLC, robots and
 * scanners. Closing must ask first and terminate the hardware only on Yes.
 */
using System.IO;
using System.Windows.Forms;
using WELDEFEN.App.Multiview3DAlign;
using Xunit;

namespace Multiview3DAlign.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsEveryPart()
        {
            TestData.Reset("{'RobotIP0': '127.0.0.1'}");
            using (var form = new FormMain())
            {
                form.Show();
                // Lets the window's queued messages be handled before the asserts run.
                Application.DoEvents();
                Assert.False(Global.Loading);
                Assert.True(File.Exists(Global.PlcSettingFile));
                Assert.True(Global.Plc.IsConnected);
                Assert.Equal(4, Global.Robots.Count);
                Assert.True(Global.Robots[0].IsConnected);
                Assert.Equal(4, Global.Scanners.Count);
            }
        }

        [Fact]
        public void ClosingAsksAndTerminatesOnYes()
        {
            TestData.Reset("{'RobotIP0': '127.0.0.1'}");
            var form = new FormMain();
            form.Show();
            TestData.Answer = DialogResult.No;
            // With a No answer the close is cancelled, and robot 0 stays connected.
            form.Close();
            Assert.Contains(new StringResource().Ask_CloseConfirm, TestData.Dialogs);
            Assert.True(Global.Robots[0].IsConnected);
            TestData.Answer = DialogResult.Yes;
            form.Close();
            Assert.False(Global.Robots[0].IsConnected);
        }
    }
}
