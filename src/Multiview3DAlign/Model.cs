/*
 * Holds a model's editable settings (ID, name, a directory of PLY files and four 3D offsets) and
 * loads its point clouds. Init copies the four offset properties into the Offsets array. It then
 * reads the .ply files in ModelDir, in sorted name order, into Pointclouds, one per scanner, and
 * clears CombinedCloud. The JsonSkip, non-browsable fields are runtime state that Init sets, not
 * values that are stored.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using LotusAPI;
using LotusAPI.Controls.Editors;
using LotusAPI.Controls.TypeConverter;
using LotusAPI.Math;
using LotusAPI.MV;

namespace WELDEFEN.App.Multiview3DAlign
{
    [JsonSerializable]
    public class ModelConfig
    {
        [Category("MODEL")]
        public int ID { get; set; }

        [Category("MODEL")]
        public string Name { get; set; } = "Unknown";

        [Category("MODEL")]
        [Editor(typeof(DirectoryLocationEditor), typeof(UITypeEditor))]
        public string ModelDir { get; set; } = "";

        /// <summary>
        /// One cloud per scanner; index i comes from the i-th file after sorting the names in
        /// ModelDir.
        /// </summary>
        [JsonSkip]
        [Browsable(false)]
        public Pointcloud[] Pointclouds;

        [JsonSkip]
        [Browsable(false)]
        public Pointcloud CombinedCloud;

        [Category("OFFSET")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f Offset0 { get; set; } = new Point3f(0, 0, 0);

        [Category("OFFSET")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f Offset1 { get; set; } = new Point3f(0, 0, 0);

        [Category("OFFSET")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f Offset2 { get; set; } = new Point3f(0, 0, 0);

        [Category("OFFSET")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f Offset3 { get; set; } = new Point3f(0, 0, 0);

        /// <summary>
        /// Holds the offset values as they were when Init ran; later assignments to Offset0–Offset3
        /// do not show here until Init runs again.
        /// </summary>
        [JsonSkip]
        [Browsable(false)]
        public Point3f[] Offsets;

        public void Init()
        {
            try
            {
                // Built before anything that can throw, so Offsets is filled even when loading the
                // clouds fails.
                Offsets = new[] { Offset0, Offset1, Offset2, Offset3 };

                Logger.Debug($"Initializing model [{ToString()}]...");
                Pointclouds = new Pointcloud[Global.ScannerCount];
                var fs = Directory.GetFiles(ModelDir, "*.ply");
                // Sorting fixes which file becomes which scanner index, since GetFiles gives no
                // guaranteed order.
                Array.Sort(fs);
                // The file count must equal Global.ScannerCount exactly; otherwise the error is
                // logged and Pointclouds stays an array of nulls of that length.
                if (fs.Length != Global.ScannerCount) throw new Exception($"Model[{ToString()}] Invalid model directory!");
                for (int i = 0; i < Global.ScannerCount; i++)
                    Pointclouds[i] = new Pointcloud(GObject.ReadPLY(fs[i]));
                // Drops any combined cloud from an earlier load so it cannot be paired with the
                // newly read clouds.
                CombinedCloud = null;
            }
            catch (Exception err) { Logger.Error(err.Message); }
        }

        public override string ToString()
        {
            // Used in log messages; for example, ID 3 and Name "Part" give "[3] Part".
            return $"[{ID}] {Name}";
        }
    }
}
