/*
 * Checks that Global's settings are read from and written back to the general setting file. It
 * also checks that changing a setting both saves it and starts follow-up work, such as reloading
 * the car model or rebuilding the robot-scanner matrix. Localization files must rename properties
 * and be written back with every property added. Models must load in name order and save only
 * after the user confirms.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LotusAPI;
using LotusAPI.Math;
using LotusAPI.MV;
using WELDEFEN.App.Multiview3DAlign;
using Xunit;

namespace Multiview3DAlign.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreReadWrittenAndChangesRaiseTheEvent()
        {
            TestData.Reset("{'MaxError': 0.5, 'ResultView': 'Points'}");
            Global.Init();
            Assert.Equal(0.5, (double)Global.Setting.MaxError);
            Assert.Equal(ResultViewMode.Points, (ResultViewMode)Global.Setting.ResultView);
            // The file held only two keys, yet after Init it also contains UpperLimit, because a
            // save writes every property that is not skipped.
            Assert.Contains("UpperLimit", File.ReadAllText(Global.GeneralSettingFile));
            Assert.Null(TypeDescriptor.GetProperties(Global.Setting)["CarModelOpacity"].GetEditor(typeof(System.Drawing.Design.UITypeEditor)));

            // An ASCII STL with one facet, whose three vertices should become 3 points.
            var stl = TestData.Write("car.stl", "solid car\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 1 0\nendloop\nendfacet\nendsolid car\n");
            Global.Setting.CarModelFile.Value = stl;
            Assert.Contains("car.stl", File.ReadAllText(Global.GeneralSettingFile));
            Assert.Equal(3, Global.CarModel.Points.Count);

            // A binary STL has an 80-byte header, then a 4-byte triangle count (set to 1 at offset
            // 80), then one 50-byte triangle. Offset 84 + 12 + 24 + 8 = 128 skips the normal and
            // two vertices and lands on the Z of the third vertex, which is why Points[2].Z is
            // expected to be 7.
            var bytes = new byte[84 + 50];
            BitConverter.GetBytes(1).CopyTo(bytes, 80);
            BitConverter.GetBytes(7f).CopyTo(bytes, 84 + 12 + 24 + 8);
            File.WriteAllBytes(stl, bytes);
            // The path is the same as before, but setting Value always raises a change, so the
            // model is reloaded.
            Global.Setting.CarModelFile.Value = stl;
            Assert.Equal(7f, Global.CarModel.Points[2].Z);
        }

        [Fact]
        public void RobotScannerMatricesComeFromPointsAndCalibFile()
        {
            TestData.Reset();
            // The Y matrix is row-major with translation (10, 20, 30).
            var calib = TestData.Write("calib.json", "{'Y': {'Data': [1,0,0,10, 0,1,0,20, 0,0,1,30, 0,0,0,1]}}");
            TestData.Write("setting.json", "{'RobotScanner1': {'ORG': {'X': 100, 'Y': 0, 'Z': 0}, 'XX': {'X': 100, 'Y': 5, 'Z': 0}, 'XY': {'X': 90, 'Y': 0, 'Z': 0}, " +
                $"'RobotScannerCalibFile': '{calib}'}}}}");
            Global.Init();
            var config = Global.GetRobotScannerConfig(1);
            var p = config.MatrixS2CC * new Point3f(0, 0, 0);
            // The expected (20, 90, 30) is the calib translation taken relative to ORG (100, 0,
            // 0), which gives (-90, 20, 30). That vector is then read on the axes set by XX (along
            // +Y) and XY (along -X).
            Assert.Equal(new[] { 20f, 90f, 30f }, new[] { p.X, p.Y, p.Z });

            // XX equal to ORG makes the common coordinate points degenerate. The message must
            // appear in both the log and a dialog.
            config.XX = new Point3f(100, 0, 0);
            var log = TestData.Log(() => Global.Setting.RobotScanner1.Value = config);
            Assert.Contains("Invalid common coordinate points!", log);
            Assert.Contains("Invalid common coordinate points!", TestData.Dialogs);

            // The calib file no longer has a Y entry.
            File.WriteAllText(calib, "{'X': {}}");
            config.XX = new Point3f(100, 5, 0);
            log = TestData.Log(() => Global.Setting.RobotScanner1.Value = config);
            Assert.Contains($"Invalid robot scanner calib file! ({calib})", log);
        }

        [Fact]
        public void LocalizeAppliesAndWritesBackTypeInfo()
        {
            TestData.Reset();
            // These type-info files are expected to rename properties, and Init is expected to
            // write each one back with all of its type's properties added.
            TestData.Write("Language/ko/ModelConfig.json", "{'Name': 'Model name'}");
            TestData.Write("Language/ko/Setting.json", "{'MaxError': 'Max error'}");
            Global.Init();
            Assert.Equal("Model name", TypeDescriptor.GetProperties(typeof(ModelConfig))["Name"].DisplayName);
            Assert.Equal("Max error", Global.Setting.MaxError.DisplayName);
            Assert.Contains("ModelDir", File.ReadAllText(Path.Combine(TestData.Dir, "Language/ko/ModelConfig.json")));
            Assert.Contains("AlignmentStrategy", File.ReadAllText(Path.Combine(TestData.Dir, "Language/ko/Setting.json")));
            // ICPAligner.json is created by Init even though the test never wrote it.
            Assert.True(File.Exists(Path.Combine(TestData.Dir, "Language/ko/ICPAligner.json")));
        }

        [Fact]
        public void ModelsAreLoadedInNameOrderAndSavedOnPermission()
        {
            TestData.CarAndScans(new Matrix44d());
            // Views were written in the order 3 down to 0, yet index 2 holds View(2), so the views
            // are loaded in name order.
            Assert.Equal(TestData.View(2).First().X, Global.Models[0].Pointclouds[2].Points[0].X);

            // Deleting view_3.ply leaves the model folder with only three views. The save is
            // expected to log the "Bad" model as invalid.
            File.Delete(Path.Combine(TestData.Dir, "model/view_3.ply"));
            Global.Models.Add(new ModelConfig { ID = 1, Name = "Bad", ModelDir = Path.Combine(TestData.Dir, "model") });
            TestData.Answer = System.Windows.Forms.DialogResult.No;
            File.Delete(Global.ModelSettingFile);
            Global.SaveModels();
            // Answering No means no model file is written.
            Assert.False(File.Exists(Global.ModelSettingFile));

            TestData.Answer = System.Windows.Forms.DialogResult.Yes;
            var log = TestData.Log(Global.SaveModels);
            Assert.Contains("Model[[1] Bad] Invalid model directory!", log);
            Assert.Contains($"Model saved! ({Global.ModelSettingFile})", TestData.Dialogs);
            Global.LoadModels();
            // After reloading, both models are present in their saved order.
            Assert.Equal(new[] { "CarA", "Bad" }, Global.Models.Select(x => x.Name));
        }
    }
}
