/*
 * Checks how the app starts its hardware through Global: a PLC set up from plc.json, robots set up
 * from the general settings, and scanners matched by signature to entries of a scanner setting
 * file. Each test first clears the settings folder with TestData.Reset, then calls Global.Init
 * before InitRobots or InitScanners. Two tests end with Global.Terminate and then expect the
 * connection asserts to throw.
 */
using System;
using System.Linq;
using LotusAPI.Robotics.Huyndai;
using WELDEFEN.App.Multiview3DAlign;
using Xunit;

namespace Multiview3DAlign.Tests
{
    public class HardwareTests
    {
        [Fact]
        public void PlcTakesBlocksAndPinsFromPlcJson()
        {
            TestData.Reset();
            // The memory block and the two pins each go under their own kind: 'Start' is an Input
            // and 'Done' is an Output. The lookups below therefore expect 'Done' to be missing as
            // a DI pin and 'Start' to be missing as a DO pin.
            TestData.Write("plc.json", "{'IP': '127.0.0.1', 'MemoryBlocks': [{'Name': 'Result', 'Address': 'D100', 'Size': 10}], " +
                "'Pins': [{'Name': 'Start', 'Function': 'Input', 'Address': 'X0'}, {'Name': 'Done', 'Function': 'Output', 'Address': 'Y0'}]}");
            Global.InitPLC();
            Global.AssertPlcConnect();
            Assert.Equal("D100", Global.GetMemoryBlock("Result").Address);
            Assert.Equal("X0", Global.GetDIPin("Start").Address);
            Assert.Equal("Y0", Global.GetDOPin("Done").Address);
            Global.PauseHardware();
            Assert.True(Global.Plc.IsPaused);
            Global.ResumeHardware();
            Assert.False(Global.Plc.IsPaused);

            // The failure messages are compared exactly, including the quoted name.
            Assert.Equal("Failed to find memory block with Name='X'", Assert.Throws<Exception>(() => Global.GetMemoryBlock("X")).Message);
            Assert.Equal("Failed to find DI pin with Name='Done'", Assert.Throws<Exception>(() => Global.GetDIPin("Done")).Message);
            Assert.Equal("Failed to find DO pin with Name='Start'", Assert.Throws<Exception>(() => Global.GetDOPin("Start")).Message);
            Global.Terminate();
            // After Terminate, the PLC assert throws a message that names the Melsec PLC.
            Assert.Equal("PLC[Melsec] is not connected!", Assert.Throws<Exception>(() => Global.AssertPlcConnect()).Message);
        }

        [Fact]
        public void RobotsAreConfiguredFromSettingsAndEmptyIPFails()
        {
            // Only slots 0 and 2 get an IP, so robots 1 and 3 are left with an empty IP.
            TestData.Reset("{'RobotIP0': '127.0.0.1', 'RobotIP2': '127.0.0.1', 'LocalPort': 45000, 'RemotePort': 46000, 'ShowRobotLog': true}");
            Global.Init();
            var log = TestData.Log(Global.InitRobots);
            var setting = (HuyndaiRobotClient.MySetting)Global.Robots[2].Setting;
            // The expected LocalPort of robot 2 is 45002, which is the configured 45000 plus the
            // robot index. RemotePort stays at 46000. ReadTimeout is 30000 even though the
            // settings never set it.
            Assert.Equal(new object[] { "127.0.0.1", 45002, 46000, 30000, true },
                new object[] { setting.IP.Value, setting.LocalPort.Value, setting.RemotePort.Value, setting.ReadTimeout.Value, setting.ShowLog.Value });
            // Four robots are expected, and each is connected exactly where an IP was given.
            Assert.Equal(new[] { true, false, true, false }, Global.Robots.Select(x => x.IsConnected));
            // The log text is matched with the spelling "HuydaiRobot1".
            Assert.Contains("[HuydaiRobot1] Invalid robot IP.", log);
            Assert.Equal("Robot[1] is not connected!", Assert.Throws<Exception>(() => Global.AssertRobotConnect(1)).Message);
            Global.Terminate();
            Assert.Throws<Exception>(() => Global.AssertRobotConnect(0));
        }

        [Fact]
        public void ScannersConnectBySignatureAndCaptureTheirCloud()
        {
            TestData.Reset();
            var ply = TestData.WritePly("scan.ply", TestData.View(0));
            // camera.json has entries only for SN0 and SN2, so the SN1 signature finds no entry
            // and scanner 3 has no signature at all.
            var file = TestData.Write("camera.json", $"{{'SN0': {{'File': '{ply}'}}, 'SN2': {{'File': '{ply}'}}}}");
            TestData.Write("setting.json", $"{{'ScannerSettingFile': '{file}', 'ScannerSignature0': 'SN0', 'ScannerSignature1': 'SN1', 'ScannerSignature2': 'SN2'}}");
            Global.Init();
            Global.InitScanners();
            Assert.Equal(new[] { true, false, true, false }, Global.Scanners.Select(x => x.IsConnected));
            Assert.Equal("Scanner[1] is not connected!", Assert.Throws<Exception>(() => Global.AssertScannerConnect(1)).Message);
            // Scanner 2 reads the PLY written from View(0). Its Z values must match exactly, which
            // works because WritePly uses round-trip formatting.
            Assert.Equal(TestData.View(0).Select(p => p.Z), Global.Scanners[2].Capture().Points.Select(p => p.Z));
        }
    }
}
