// Plain stand-ins for the devices: the Melsec PLC, the Hyundai robot clients and the Abeo 3D scanner.
// They keep their settings and state but talk to no device: "connect" checks the address that the settings give,
// and the scanner's capture reads the PLY file that its entry in the scanner settings file names.
using System;
using System.Collections.Generic;
using System.Net;
using LotusAPI;
using LotusAPI.HW;
using LotusAPI.HW.IPLC;
using LotusAPI.MV;
using LotusAPI.Settings;

namespace LotusAPI.HW
{
    public enum PinFunc { Input, Output }

    public class PinInfo
    {
        public string Name { get; set; } = "";
        public PinFunc Function { get; set; }
        public string Address { get; set; } = "";
    }

    public class PinMap
    {
        public List<PinInfo> Pins { get; set; } = new List<PinInfo>();

        /// <summary>The pin of that function and name, or null.</summary>
        public PinInfo this[PinFunc function, string name] => Pins.Find(x => x.Function == function && x.Name == name);
    }
}

namespace LotusAPI.HW.IPLC
{
    public class MemoryBlock
    {
        public string Name { get; set; } = "";
        public string Address { get; set; } = "D0";
        public int Size { get; set; } = 1;
    }
}

namespace LotusAPI.HW.PLC
{
    public class PlcMelsec
    {
        public string Name { get; }
        public MySetting Setting { get; } = new MySetting();
        public List<MemoryBlock> MemoryBlocks { get; private set; } = new List<MemoryBlock>();
        public PinMap PinMap { get; private set; } = new PinMap();
        public bool IsConnected { get; private set; }
        public bool IsPaused { get; private set; }

        public PlcMelsec(string name) { Name = name; }

        /// <summary>Takes the memory blocks and pins of the settings and connects.</summary>
        public void Invalidate()
        {
            Disconnect();
            MemoryBlocks = Setting.MemoryBlocks.Value;
            PinMap = new PinMap { Pins = Setting.Pins.Value };
            // Any address that parses counts as connected here, even with no PLC behind it, where
            // a real network client would fail to connect.
            if (!IPAddress.TryParse(Setting.IP, out _)) throw new Exception($"PLC[{Name}] Invalid IP '{Setting.IP.Value}'.");
            IsConnected = true;
            Logger.Info($"PLC[{Name}] Connected to {Setting.IP.Value}:{Setting.Port.Value}.");
        }

        public void Pause() { IsPaused = true; }
        public void Resume() { IsPaused = false; }
        public void Disconnect() { IsConnected = false; }

        public class MySetting : SettingObject
        {
            public Property_<string> IP { get; } = new Property_<string>("127.0.0.1");
            public Property_<int> Port { get; } = new Property_<int>(5000);
            public Property_<List<MemoryBlock>> MemoryBlocks { get; } = new Property_<List<MemoryBlock>>(new List<MemoryBlock>());
            public Property_<List<PinInfo>> Pins { get; } = new Property_<List<PinInfo>>(new List<PinInfo>());
        }
    }
}

namespace LotusAPI.Robotics.Huyndai
{
    public class HuyndaiRobotClient
    {
        public string Name { get; }
        public SettingObject Setting { get; } = new MySetting();
        public bool IsConnected { get; private set; }

        public HuyndaiRobotClient(string name) { Name = name; }

        public void Connect()
        {
            var s = (MySetting)Setting;
            if (!IPAddress.TryParse(s.IP, out _)) throw new Exception($"[{Name}] Invalid robot IP '{s.IP.Value}'.");
            IsConnected = true;
            Logger.Info($"[{Name}] Connected to {s.IP.Value}:{s.RemotePort.Value} from local port {s.LocalPort.Value}.");
        }

        public void Disconnect() { IsConnected = false; }

        public class MySetting : SettingObject
        {
            public Property_<string> IP { get; } = new Property_<string>("127.0.0.1");
            public Property_<int> LocalPort { get; } = new Property_<int>(44000);
            public Property_<int> RemotePort { get; } = new Property_<int>(44000);
            public Property_<int> ReadTimeout { get; } = new Property_<int>(30000);
            public Property_<bool> ShowLog { get; } = new Property_<bool>(false);
        }
    }
}

namespace Abeo.Controls
{
    public class AbeoScan
    {
        Json setting;

        public string Profile { get; private set; }
        public bool IsConnected { get; private set; }

        /// <summary>Connects with the scanner's entry of the scanner settings file: {"File": "cloud.ply"}.</summary>
        public void Connect(Json setting, string profile)
        {
            if (!setting.Contains("File")) throw new Exception("Scanner setting has no File: " + setting);
            this.setting = setting;
            Profile = profile;
            IsConnected = true;
        }

        public void Disconnect() { IsConnected = false; }

        /// <summary>The stand-in's sensor: the cloud of the PLY file that its entry names.</summary>
        public Pointcloud Capture()
        {
            if (!IsConnected) throw new Exception("Scanner is not connected!");
            return new Pointcloud(GObject.ReadPLY(JsonUtils.Read<string>(setting["File"])));
        }
    }
}
