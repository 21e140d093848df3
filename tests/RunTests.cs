/*
 * Runs alignment from end to end. TestData.CarAndScans builds a four-view model plus scanners
 * whose captures are those views moved by a known motion. FormMain.Align is then expected to
 * recover that motion as Hcc. The tests also cover the OK/NG judgement, the pose limits, the
 * result table and saving.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using LotusAPI.Data;
using LotusAPI.Math;
using LotusAPI.MV;
using LotusAPI.Robotics;
using WELDEFEN.App.Multiview3DAlign;
using Xunit;

namespace Multiview3DAlign.Tests
{
    public class RunTests
    {
        /// <summary>
        /// The known motion is translation (2, -1.5, 1) with rotations (0.2, -0.1, 0.3). It lies
        /// inside the ±10 and ±3 limits that CarAndScans sets.
        /// </summary>
        static readonly RobotPose Motion = new RobotPose(2, -1.5, 1, 0.2, -0.1, 0.3);

        /// <summary>
        /// Turns the matrix back into six pose values and compares each within 0.01. The failure
        /// message gives the index, where 0 to 5 means X, Y, Z, Rx, Ry, Rz.
        /// </summary>
        static void AssertPose(RobotPose expected, Matrix44d actual)
        {
            var pose = new RobotPose(actual);
            var e = new[] { expected.X, expected.Y, expected.Z, expected.Rx, expected.Ry, expected.Rz };
            var a = new[] { pose.X, pose.Y, pose.Z, pose.Rx, pose.Ry, pose.Rz };
            for (int i = 0; i < 6; i++) Assert.True(Math.Abs(e[i] - a[i]) < 0.01, $"{i}: {e[i]} != {a[i]}");
        }

        [Theory]
        [InlineData(AlignmentMethod.CombinedAlignment)]
        [InlineData(AlignmentMethod.SeparateAlignment)]
        public void AlignmentRecoversTheMotionAndJudgesOK(AlignmentMethod strategy)
        {
            // The extra setting is spliced into the settings object after UpperLimit, so it starts
            // with a comma.
            TestData.CarAndScans(Motion.ToMatrix(), $", 'AlignmentStrategy': '{strategy}'");
            var result = FormMain.Align(Global.Models[0]);
            AssertPose(Motion, result.Hcc);
            // Separate alignment is expected to give one matrix for each of the four views, and
            // combined alignment gives none.
            Assert.Equal(strategy == AlignmentMethod.SeparateAlignment ? 4 : 0, result.Hccs.Count);
            Assert.True(result.OK);
            // XX must lie within 0.5 (see PointNear) of the point (1000, 0, 0) moved by the
            // motion.
            Assert.Equal(Motion.ToMatrix() * new Point3f(1000, 0, 0) - result.XX, new Point3f(0, 0, 0), new PointNear());
        }

        [Fact]
        public void FitOverMaxErrorOrPoseOutOfLimitsJudgesNG()
        {
            // With a MaxError this small, any fit error exceeds it, so the result is NG.
            TestData.CarAndScans(Motion.ToMatrix(), ", 'MaxError': 0.000001");
            Assert.False(FormMain.Align(Global.Models[0]).OK);
            Global.Setting.MaxError.Value = 0.7;
            // MaxError is now loose enough, but the upper X limit of 1 is below the motion's X of
            // 2. The pose is out of limits, so the result is still NG.
            Global.Setting.UpperLimit.Value = new Limit { X = 1, Y = 10, Z = 10, Rx = 3, Ry = 3, Rz = 3 };
            Assert.False(FormMain.Align(Global.Models[0]).OK);

            Global.Scanners[3].Disconnect();
            // A disconnected scanner makes Align throw instead of returning an NG result.
            Assert.Equal("Scanner[3] is not connected!", Assert.Throws<Exception>(() => FormMain.Align(Global.Models[0])).Message);
        }

        [Fact]
        public void IsInLimitChecksEachBound()
        {
            TestData.Reset("{'LowerLimit': {'X': -1, 'Y': -1, 'Z': -1, 'Rx': -1, 'Ry': -1, 'Rz': -1}, 'UpperLimit': {'X': 1, 'Y': 1, 'Z': 1, 'Rx': 1, 'Ry': 1, 'Rz': 1}}");
            Global.Init();
            Assert.True(Global.IsInLimit(new RobotPose(0.9, -0.9, 0.9, -0.9, 0.9, -0.9).ToMatrix()));
            // i runs from 0 to 11. i / 2 picks the component and i % 2 picks the lower (-1.1) or
            // upper (1.1) side. For example, i = 7 sets v[3] (Rx) to 1.1. Each pose breaks exactly
            // one of the ±1 bounds.
            for (int i = 0; i < 12; i++)
            {
                var v = new double[6];
                v[i / 2] = i % 2 == 0 ? -1.1 : 1.1;
                Assert.False(Global.IsInLimit(new RobotPose(v[0], v[1], v[2], v[3], v[4], v[5]).ToMatrix()), $"bound {i}");
            }
        }

        [Fact]
        public void TableShowsPointsOrPose()
        {
            TestData.Reset();
            // The result is built directly, without running alignment, so only the table code is
            // exercised.
            var result = new Result(new ModelConfig()) { Hcc = Motion.ToMatrix(), XY = new Point3f(1, 2, 3) };
            Global.Setting.ResultView.Value = ResultViewMode.Pose;
            var table = result.GetTable();
            // In pose view, row 0 is "T" holding the translation as floats and row 1 is "R"
            // holding the rotations. Rz (0.3) is in column 3 and is compared to 3 decimals.
            Assert.Equal(new object[] { "T", 2f, -1.5f, 1f }, table.Rows[0].ItemArray.Take(4));
            Assert.Equal("R", table.Rows[1][0]);
            Assert.Equal(0.3f, (float)table.Rows[1][3], 3);
            Global.Setting.ResultView.Value = ResultViewMode.Points;
            table = result.GetTable();
            // In points view there are three rows, ORG, XX and XY. The XY row holds the point set
            // on the result.
            Assert.Equal(new[] { "ORG", "XX", "XY" }, table.Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
            Assert.Equal(new object[] { "XY", 1f, 2f, 3f }, table.Rows[2].ItemArray.Take(4));
        }

        [Fact]
        public void SaveWritesFilesAndARowThatOutlivesARestart()
        {
            TestData.Reset($"{{'ResultDir': '{TestData.Dir}/results'}}");
            Global.Init();
            var result = new Result(new ModelConfig { Name = "CarA" }) { OK = true, ScreenShot = new Bitmap(8, 8) };
            result.Clouds.Add(new Pointcloud(TestData.View(0)));
            result.Hccs.Add(Motion.ToMatrix());
            result.Fits.Add(0.1f);
            result.Save();
            // Saving twice must leave two rows in the table, which is checked below.
            result.Save();
            // The expected folder is ResultDir/OK/date/model name/time.
            var dir = Path.Combine(TestData.Dir, "results/OK", result.Time.ToString("yyyyMMdd"), "CarA", result.Time.ToString("HHmmss"));
            Assert.True(File.Exists(Path.Combine(dir, "result.json")));
            Assert.True(File.Exists(Path.Combine(dir, "screenshot.png")));
            Assert.Equal(TestData.View(0).Count(), GObject.ReadPLY(Path.Combine(dir, "scan_0.ply")).Points.Count);
            // A new Table opened on the same file must read both rows back, as it would after a
            // restart.
            var table = new Table(DB.MyTable.FilePath, DB.MyTable.Columns);
            Assert.Equal(2, table.Count());
            var rows = File.ReadAllLines(DB.MyTable.FilePath);
            Assert.Contains("\"ID\":1", rows[1]);
            // The second line of the file must carry ID 1 and X0 = 2.0, which is the motion's X.
            Assert.Contains("\"X0\":2.0", rows[1]);
        }

        /// <summary>
        /// Treats points as equal when they are less than 0.5 apart. GetHashCode is constant
        /// because, with a tolerance, only a constant keeps equal points on the same hash.
        /// </summary>
        class PointNear : System.Collections.Generic.IEqualityComparer<Point3f>
        {
            public bool Equals(Point3f a, Point3f b) => (a - b).ToVector3d().Length < 0.5;
            public int GetHashCode(Point3f p) => 0;
        }
    }
}
