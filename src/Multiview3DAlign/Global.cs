using LotusAPI;
using LotusAPI.HW;
using LotusAPI.HW.IPLC;
using LotusAPI.MV;
using LotusAPI.Robotics;
using LotusAPI.Robotics.Huyndai;
using LotusAPI.Settings;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LotusAPI.Controls.Editors;
using LotusAPI.HW.PLC;
using System.Drawing;
using System.Drawing.Design;
using LotusAPI.Controls;
using LotusAPI.Math;
using Abeo.Controls;
using Abeo.Controls.Editors;
using Abeo.Controls.Common;
using Matrix44d = LotusAPI.Math.Matrix44d;
using Vector3d = LotusAPI.Math.Vector3d;

namespace WELDEFEN.App.Multiview3DAlign
{
    /// <summary>
    /// Static hub for the program's settings, hardware objects and model list. Init, InitPLC,
    /// InitRobots and InitScanners each catch and log their own exceptions, so a failed step leaves
    /// the program running with partial state.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// 각각 Robot에 부착된 Scanner 개수
        /// </summary>
        public const int ScannerCount = 4;

        public const int RobotCount = 4;

        /// <summary>
        /// Fixed reference poses: the origin, and points 1000 units along X and along Y.
        /// </summary>
        public static RobotPose PoseORG = new RobotPose(0,0,0,0, 0,0);
        public static RobotPose PoseXX = new RobotPose(1000, 0, 0, 0, 0, 0);
        public static RobotPose PoseXY = new RobotPose(0, 1000, 0, 0, 0, 0);

        /// <summary>
        /// 프로그램의 설정 파일이 위치한 폴더 패스
        /// </summary>
        public static string SettingDir = $"./{Application.ProductName}.Settings";

        /// <summary>
        /// 프로그램 general 설정 관련 파일 경로
        /// </summary>
        public static string GeneralSettingFile = SettingDir + "/setting.json";

        /// <summary>
        /// DAQ동장에 대한 설정 파일 경로
        /// </summary>
        public static string DaqSettingFile = SettingDir + "/daq.json";


        /// <summary>
        /// PLC 동장에 대한 설정 파일 경로
        /// </summary>
        public static string PlcSettingFile = SettingDir + "/plc.json";

        /// <summary>
        ///  차종별 MODEL에 대한 설정 파일 경로
        /// </summary>
        public static string ModelSettingFile = SettingDir + "/models.json";

        /// <summary>
        /// 스캐너 동작에 대한 설정 파일 경로
        /// </summary>
        public static string ScannerSettingFile = SettingDir + "/camera.json";

        /// <summary>
        /// CurrentLanguageDir appends the Language setting here, so "ko" gives LanguageDir + "/ko".
        /// </summary>
        public static string LanguageDir = SettingDir + "/Language";

        /// <summary>
        /// 화면에 표시되는 결과 차트에 대한 색상 설정
        /// </summary>
        public static Dictionary<string, Color> ChartColorMap = new Dictionary<string, Color> {
        {"NG", SolarizedColorPalette.Red },
        {"OK", SolarizedColorPalette.Green },
       };


        /// <summary>
        /// Cleared only as the last step of Init, so it stays true if any earlier step there
        /// throws.
        /// </summary>
        public static bool Loading = true;


        /// <summary>
        ///  차종의 원점 pointcloud 정보
        /// </summary>
        public static LotusAPI.MV.Pointcloud CarModel = null;

        /// <summary>
        /// 프로그램의 전체 설정에 대한 UTIL
        /// </summary>
        public static MySetting Setting = new MySetting();

        /// <summary>
        /// 스캔 정보
        /// </summary>
        public static List<AbeoScan> Scanners = new List<AbeoScan>();

       
        /// <summary>
        ///  로봇
        /// </summary>
        public static List<HuyndaiRobotClient> Robots= new List<HuyndaiRobotClient>();


        /// <summary>
        /// PLC
        /// </summary>
        public static PlcMelsec Plc = new PlcMelsec("Melsec");

        /// <summary>
        /// LoadModels replaces this list with a new one, so code that kept a reference to the old
        /// list will not see reloaded models.
        /// </summary>
        public static List<ModelConfig> Models = new List<ModelConfig>();

        /// <summary>
        /// Never connected in this class; it only supplies a robot setting object for Localize,
        /// whatever the Robots list holds.
        /// </summary>
        static HuyndaiRobotClient dummy_robot = new HuyndaiRobotClient("HuyndaiRobot");

        /// <summary>
        /// program settings
        /// </summary>
        public class MySetting : SettingObject
        {
            /// <summary>
            /// The four RobotScanner properties default to null, so this expects the serializer to
            /// have supplied configs. If one throws, the remaining configs are not initialised, and
            /// Global.Init also skips loading the car model, localizing and loading models.
            /// </summary>
            public void Invalidate()
            {
                ((RobotScannerConfig)RobotScanner0).Init();
                ((RobotScannerConfig)RobotScanner1).Init();
                ((RobotScannerConfig)RobotScanner2).Init();
                ((RobotScannerConfig)RobotScanner3).Init();
            }

            /// <summary>
            /// This property only starts from Global.SettingDir. The settings file paths in Global
            /// were built once from the static field, so editing this does not move them.
            /// </summary>
            public Property_<string> SettingDir { get; } = new Property_<string>(Global.SettingDir, WriteProtectionType.SuperAdmin, "", "", "GENERAL", true, true);

            public Property_<string> ResultDir { get; } = new Property_<string>("D:/Results", typeof(DirectoryLocationEditor)
   , WriteProtectionType.SuperAdmin);

            public Property_<bool> EnableManualSignal { get; }
                = new Property_<bool>(true, WriteProtectionType.Admin);

            public Property_<bool> SimpleIOView { get; }
    = new Property_<bool>(true, WriteProtectionType.Admin);
            public Property_<bool> SendNGRobotData { get; }
    = new Property_<bool>(false, WriteProtectionType.SuperAdmin);

            public Property_<string> Language { get; } = new Property_<string>("ko", WriteProtectionType.SuperAdmin);

            public Property_<ResultViewMode> ResultView { get; }
                = new Property_<ResultViewMode>(ResultViewMode.Pose, WriteProtectionType.Admin);


            public Property_<string> ProfileName { get; }
    = new Property_<string>("Default", WriteProtectionType.SuperAdmin, "", "", "SCANNER");

            /// <summary>
            /// When empty, InitScanners creates placeholder scanners but connects none.
            /// </summary>
            public Property_<string> ScannerSettingFile { get; }
    = new Property_<string>("", typeof(JsonFileLocationEditor), WriteProtectionType.SuperAdmin, "", "", "SCANNER");

            /// <summary>
            /// When false, InitScanners stops after creating placeholders and reads no scanner
            /// file.
            /// </summary>
            public Property_<bool> AutoConnect { get; }
    = new Property_<bool>(true, WriteProtectionType.Admin);


            public Property_<bool> ShowDisconnectAlarm { get; }
    = new Property_<bool>(false);

            public Property_<int> RobotDataDelay { get; }
    = new Property_<int>(500, WriteProtectionType.SuperAdmin);

            public Property_<bool> WaitForReadyBeforeSend { get; }
    = new Property_<bool>(true, WriteProtectionType.SuperAdmin);

 
            public Property_<string> CarModelFile { get; }
    = new Property_<string>("", typeof(StlFileLocationEditor), WriteProtectionType.Admin);

            public Property_<Color> CarModelColor { get; }
    = new Property_<Color>(Color.White, typeof(ColorEditor), WriteProtectionType.Admin);

            public Property_<int> CarModelOpacity { get; }
    = new Property_<int>(10);



            // 로봇 통신 포트 관련 
            public Property_<int> RemotePort { get; }
    = new Property_<int>(44000, WriteProtectionType.SuperAdmin, "", "", "ROBOT");

            /// <summary>
            /// Robot i is given LocalPort + i, so the default 44000 yields local ports 44000 to
            /// 44003. All robots share RemotePort.
            /// </summary>
            public Property_<int> LocalPort { get; }
    = new Property_<int>(44000, WriteProtectionType.SuperAdmin, "", "", "ROBOT");


            // 로봇 자세 선정에 대한 USER FRAME 번호
            public Property_<int> UserFrame { get; }
    = new Property_<int>(6, WriteProtectionType.SuperAdmin, "", "", "ROBOT");

            // 로봇 통신 로그 화면에 표시 관련
            public Property_<bool> ShowRobotLog { get; }
    = new Property_<bool>(false, WriteProtectionType.NormalUser, "", "", "ROBOT");


            public Property_<bool> UseAxis7 { get; } = new Property_<bool>(true, WriteProtectionType.SuperAdmin, "", "", "ROBOT");

            // 정렬에 대한 설정
            public Property_<ICPAligner> Aligner { get; }
    = new Property_<ICPAligner>(new LotusAPI.MV.ICPAligner(), typeof(PropertyEditor_<ICPAligner>), WriteProtectionType.SuperAdmin, "", "", "ALIGN");


            // 정렬 오차 범위 설정
            public Property_<double> MaxError { get; }
    = new Property_<double>(0.7, WriteProtectionType.SuperAdmin, "", "", "ALIGN");


            // 3차원 정렬 방법 설정
            public Property_<AlignmentMethod> AlignmentStrategy { get; }
    = new Property_<AlignmentMethod>(AlignmentMethod.CombinedAlignment, WriteProtectionType.SuperAdmin, "", "", "ALIGN");


            // 정렬 획득 범위 제한 설정
            public Property_<Limit> LowerLimit { get; }
    = new Property_<Limit>(new Limit(), typeof(PropertyEditor_<Limit>), WriteProtectionType.Admin, "", "", "LIMIT");

            // 정렬 획득 범위 제한 설정
            public Property_<Limit> UpperLimit { get; }
    = new Property_<Limit>(new Limit(), typeof(PropertyEditor_<Limit>), WriteProtectionType.Admin, "", "", "LIMIT");

            /// <summary>
            /// The digit in the name is the robot index used by GetRobotIP. An empty value makes
            /// InitRobots log an error and skip that robot.
            /// </summary>
            public Property_<string> RobotIP0 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [0] L2");
            public Property_<string> RobotIP1 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [1] L1");
            public Property_<string> RobotIP2 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [2] R1");
            public Property_<string> RobotIP3 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [3] R2");


            /// <summary>
            /// The digit is the scanner index; the value is passed to Utils.ConnectScanner as the
            /// signature.
            /// </summary>
            public Property_<string> ScannerSignature0 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [0] L2");
            public Property_<string> ScannerSignature1 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [1] L1");
            public Property_<string> ScannerSignature2 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [2] R1");
            public Property_<string> ScannerSignature3 { get; }
    = new Property_<string>("", WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [3] R2");

            /// <summary>
            /// Defaults to null; Invalidate and the change handler call Init on the value.
            /// </summary>
            public Property_<RobotScannerConfig> RobotScanner0 { get; }
    = new Property_<RobotScannerConfig>(null, typeof(PropertyEditor_<RobotScannerConfig>), WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [0] L2");
            public Property_<RobotScannerConfig> RobotScanner1 { get; }
    = new Property_<RobotScannerConfig>(null, typeof(PropertyEditor_<RobotScannerConfig>), WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [1] L1");
            public Property_<RobotScannerConfig> RobotScanner2 { get; }
    = new Property_<RobotScannerConfig>(null, typeof(PropertyEditor_<RobotScannerConfig>), WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [2] R1");
            public Property_<RobotScannerConfig> RobotScanner3 { get; }
    = new Property_<RobotScannerConfig>(null, typeof(PropertyEditor_<RobotScannerConfig>), WriteProtectionType.SuperAdmin, "", "", "ROBOT SCANNER [3] R2");




            /// <summary>
            /// Editing a RobotScanner config or the car model file re-runs the matching
            /// initialisation immediately.
            /// </summary>
            public MySetting()
            {
                PropertyChangedEvent += MySetting_PropertyChangedEvent;
            }

            /// <summary>
            /// Properties are matched by name. Any exception is only logged, so a failed
            /// re-initialisation after an edit leaves just a log line.
            /// </summary>
            private void MySetting_PropertyChangedEvent(object sender, Property e)
            {
                try
                {
                    if (e.Name == RobotScanner0.Name) ((RobotScannerConfig)RobotScanner0).Init();
                    if (e.Name == RobotScanner1.Name) ((RobotScannerConfig)RobotScanner1).Init();
                    if (e.Name == RobotScanner2.Name) ((RobotScannerConfig)RobotScanner2).Init();
                    if (e.Name == RobotScanner3.Name) ((RobotScannerConfig)RobotScanner3).Init();

                    if(e.Name == CarModelFile.Name)
                    {
                        LoadCarModel();
                    }
                }
                catch(Exception err)
                {
                    Logger.Error(err.Message);
                }
            }
        }


        /// <summary>
        /// 차종 원점 모델 파일 정보 로드 
        /// </summary>
        internal static void LoadCarModel()
        {
            try
            {
                // On failure CarModel is not reset, so it keeps the previously loaded model, or
                // null if none was ever loaded.
                CarModel = new LotusAPI.MV.Pointcloud(GObject.ReadSTL(Setting.CarModelFile));
            }
            catch(Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        
        public static LotusAPI.MV.ICPAligner Aligner
        {
            // Read on every access, so a new aligner assigned in the settings is seen at the next
            // read.
            get => Setting.Aligner;
        }

        public static string CurrentLanguageDir => LanguageDir + "/" + Setting.Language;

        /// <summary>
        /// Throws instead of returning null so the caller's error names the missing block.
        /// </summary>
        public static MemoryBlock GetMemoryBlock(string name)
        {
            var item = Plc.MemoryBlocks.Find(x => x.Name == name);
            if (item == null) throw new Exception($"Failed to find memory block with Name='{name}'");
            return item;
        }

        /// <summary>
        /// Looked up by output function and name; throws on a miss, like GetMemoryBlock.
        /// </summary>
        public static PinInfo GetDOPin(string name)
        {
            var item = Plc.PinMap[PinFunc.Output, name];
            if (item == null) throw new Exception($"Failed to find DO pin with Name='{name}'");
            return item;
        }
        public static PinInfo GetDIPin(string name)
        {
            var item = Plc.PinMap[PinFunc.Input, name];
            if (item == null) throw new Exception($"Failed to find DI pin with Name='{name}'");
            return item;
        }

        /// <summary>
        /// Ids 0 to 3 map to the four settings; any other id gives null.
        /// </summary>
        public static RobotScannerConfig GetRobotScannerConfig(int id)
        {
            if (id == 0) return Setting.RobotScanner0.Value;
            if (id == 1) return Setting.RobotScanner1.Value;
            if (id == 2) return Setting.RobotScanner2.Value;
            if (id == 3) return Setting.RobotScanner3.Value;
            return null;
        }

        /// <summary>
        /// An id outside 0 to 3 gives "NoDevice" rather than null.
        /// </summary>
        public static string GetScannerSignature(int id)
        {
            if (id == 0) return Setting.ScannerSignature0;
            if (id == 1) return Setting.ScannerSignature1;
            if (id == 2) return Setting.ScannerSignature2;
            if (id == 3) return Setting.ScannerSignature3;
            return "NoDevice";
        }

        /// <summary>
        /// An id outside 0 to 3 is ignored without error.
        /// </summary>
        public static void SetScannerSignature(int id, string value)
        {
            if (id == 0) Setting.ScannerSignature0.Value=value;
            if (id == 1) Setting.ScannerSignature1.Value = value;
            if (id == 2) Setting.ScannerSignature2.Value = value;
            if (id == 3) Setting.ScannerSignature3.Value = value;
        }

        /// <summary>
        /// An id outside 0 to 3 gives "", which InitRobots treats as an invalid IP.
        /// </summary>
        public static string GetRobotIP(int id)
        {
            if (id == 0) return Setting.RobotIP0;
            if (id == 1) return Setting.RobotIP1;
            if (id == 2) return Setting.RobotIP2;
            if (id == 3) return Setting.RobotIP3;
            return "";
        }




        /// <summary>
        /// Returns the first match, or null when none matches. With duplicate IDs, later entries
        /// are never returned.
        /// </summary>
        public static ModelConfig GetModel(int id)
        {
            return Models.Find(x => x.ID == id);
        }

        public static ModelConfig GetModel(string name)
        {
            return Models.Find(x => x.Name == name);
        }

        public static void LocalizeType(Type type)
        {
            TypeUtils.SetPropertyInfo(type);
        }

        /// <summary>
        /// The type info folder is loaded first and saved last, so every Localize and LocalizeType
        /// call must sit between the two for its changes to be written back.
        /// </summary>
        public static void Localize()
        {
            try
            {
                TypeUtils.LoadTypeInfo(CurrentLanguageDir);

                Setting.Localize(TypeUtils.GetCurrentTypeInfoFilePath(nameof(Setting)));
                dummy_robot.Setting.Localize(TypeUtils.GetCurrentTypeInfoFilePath("Robot"));
                Plc.Setting.Localize(TypeUtils.GetCurrentTypeInfoFilePath("Plc"));

                LocalizeType(typeof(ModelConfig));
                LocalizeType(typeof(PinInfo));
                LocalizeType(typeof(PinMap));
                LocalizeType(typeof(MemoryBlock));
                LocalizeType(typeof(RobotScannerConfig));
                LocalizeType(typeof(ICPAligner));

                TypeUtils.SaveTypeInfo(CurrentLanguageDir);
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }

        }

        public static void LoadModels()
        {
            try
            {
                Logger.Info("Loading models...");
                // A null read becomes an empty list, so InitModels and GetModel work on an empty
                // file. If reading throws, Models keeps its previous list.
                Models = JsonUtils.Read<List<ModelConfig>>(Json.ReadFromFile(ModelSettingFile)) ?? new List<ModelConfig>();
                InitModels();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }

        }

        public static void SaveModels()
        {
            try
            {
                // If the user declines, nothing is saved or re-initialised.
                if (DialogUtils.AskForPermission())
                {
                    Logger.Info("Saving models...");
                    var json = JsonUtils.ToJson(Models);
                    json.Save(ModelSettingFile);
                    DialogUtils.ShowInfoMsg("Model saved! (" + ModelSettingFile + ")");
                    InitModels();
                }
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }

        }

        public static void InitModels()
        {
            try
            {
                Logger.Info("Initializing model...");
                // The whole loop shares one try, so an exception in one model's Init leaves the
                // models after it uninitialised.
                Models.ForEach(x =>
                {
                    x.Init();
                });
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

    

        public static void InitPLC()
        {   
            try
            {
                Logger.Info("Initializing PLC...");
                Plc.Setting.Serializer = new JsonSerializer(PlcSettingFile);
                Plc.Invalidate();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        public static void InitRobots()
        {
            try
            {
                Logger.Info("Initializing Robots...");
                // All clients are created before any connection is tried, so Robots always ends
                // with ScannerCount entries even when connections fail.
                Robots.Clear();
     
                for(int i=0; i<ScannerCount; i++)
                {
                    var robot = new HuyndaiRobotClient($"HuydaiRobot{i}");
                    Robots.Add(robot);
                }

                for (int i = 0; i < ScannerCount; i++)
                {
                    // Each robot has its own try, so one bad IP or failed connection does not stop
                    // the others.
                    try
                    {
                        var setting = Robots[i].Setting as HuyndaiRobotClient.MySetting;
                        var rip = GetRobotIP(i);
                        Logger.Debug($"[{Robots[i].Name}] Initializing...");
                        if (rip != "")
                        {
                            setting.IP.Value = rip;
                            setting.LocalPort.Value = Setting.LocalPort + i;
                            setting.RemotePort.Value = Setting.RemotePort.Value;
                            // Uses 30000 when the registry holds no RobotReadTimeout value.
                            setting.ReadTimeout.Value = Registry.GetIntValue("RobotReadTimeout", 30000);
                            setting.ShowLog.Value = Setting.ShowRobotLog.Value;
                            Logger.Debug($"Connecting to [{Robots[i].Name}] IP = {rip}, LP={setting.LocalPort}, RP={setting.RemotePort}...");
                            Robots[i].Connect();
                        }
                        else throw new Exception($"[{Robots[i].Name}] Invalid robot IP.");
                    }
                    catch (Exception err)
                    {
                        Logger.Error(err.Message);
                    }
                }

            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }



               
        }

        public static void InitDAQ()
        {
        }


        public static void Init()
        {
            try
            {
                Logger.Info("Initializing serializers...");

                // The serializer is set before Invalidate. Loading stays true if any step after it
                // throws.
                Setting.Serializer = new JsonSerializer(GeneralSettingFile);
   
                Setting.Invalidate();
                LoadCarModel();
                Localize();
                LoadModels();
                Loading=false;
            }
            catch(Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        public static void InitScanners()
        {
            try
            {
                //기존 스캐너가 없는 경우 생성
                if (Scanners.Count != ScannerCount)
                {
                    Scanners.ForEach(x => x?.Disconnect());
                    Scanners.Clear();
                    for (int i = 0; i < ScannerCount; i++) Scanners.Add(new AbeoScan());
                }

                if (Setting.AutoConnect == false) return;

                if (Setting.ScannerSettingFile == "") return;

                Logger.Info("Connecting scanners...");
                // The scanner file is read once for all scanners. A read failure reaches the outer
                // catch and no scanner is connected.
                var file = Json.ReadFromFile(Setting.ScannerSettingFile);
                for (int i = 0; i < ScannerCount; i++)
                {
                    try
                    {
                        Logger.Debug($"Scanner[{i}] Connecting ...");
                        var signature = GetScannerSignature(i);
                        // A null result is replaced by an unconnected AbeoScan, so the entry is
                        // not null afterwards. If the call throws, the previous entry stays.
                        Scanners[i] = Utils.ConnectScanner(file, signature, Setting.ProfileName) ?? new AbeoScan();
                    }
                    catch (Exception err)
                    {
                        Logger.Error(err.Message);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        public static void PauseHardware()
        {
            try
            {
                Logger.Info("Pausing hardware...");
                Plc?.Pause();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        public static void ResumeHardware()
        {
            try
            {
                Logger.Info("Resuming hardware...");
                Plc?.Resume();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
        }

        static Limit LowerLimit => Setting.LowerLimit.Value;
        static Limit UpperLimit => Setting.UpperLimit.Value;

        /// <summary>
        /// Every bound is inclusive. With LowerLimit.X = -100 and UpperLimit.X = 100, X = 100
        /// passes and X = 100.1 fails. A NaN component fails both comparisons and is therefore not
        /// rejected.
        /// </summary>
        public static bool IsInLimit(Matrix44d Hcc)
        {
            var pose = new RobotPose(Hcc);
            if (pose.X < LowerLimit.X) return false;
            if (pose.X > UpperLimit.X) return false;
            if (pose.Y < LowerLimit.Y) return false;
            if (pose.Y > UpperLimit.Y) return false;
            if (pose.Z < LowerLimit.Z) return false;
            if (pose.Z > UpperLimit.Z) return false;
            if (pose.Rx < LowerLimit.Rx) return false;
            if (pose.Rx > UpperLimit.Rx) return false;
            if (pose.Ry < LowerLimit.Ry) return false;
            if (pose.Ry > UpperLimit.Ry) return false;
            if (pose.Rz < LowerLimit.Rz) return false;
            if (pose.Rz > UpperLimit.Rz) return false;
            return true;
        }

        public static void AssertPlcConnect()
        {
            if (!Plc.IsConnected) throw new Exception($"PLC[{Plc.Name}] is not connected!");
        }

        /// <summary>
        /// The index must exist in Scanners. Before InitScanners fills the list, this throws
        /// ArgumentOutOfRangeException instead.
        /// </summary>
        public static void AssertScannerConnect(int i)
        {
            if (!Scanners[i].IsConnected) throw new Exception($"Scanner[{i}] is not connected!");
        }

        /// <summary>
        /// The index must exist in Robots, which is empty until InitRobots runs.
        /// </summary>
        public static void AssertRobotConnect(int i)
        {
            if (!Robots[i].IsConnected) throw new Exception($"Robot[{i}] is not connected!");
        }
       

        /// <summary>
        /// Disconnects scanners, then robots, then the PLC. An exception skips the remaining
        /// disconnects, but Library.Terminate runs in every case.
        /// </summary>
        public static void Terminate()
        {
            try
            {

                Scanners.ForEach(x => x?.Disconnect());
                Robots.ForEach(x => x?.Disconnect());

                Plc?.Disconnect();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
            }
            finally
            {
                Library.Terminate();
            }

        }
    }
}
