/*
 * Records one alignment result for a model and writes it out. The constructor captures the
 * creation time and the model; the other properties are settable. They hold the overall Hcc,
 * per-view Hccs and Fits, OK, Fitness, clouds, a screenshot and three frame points. GetTable shows
 * either the three points or the pose of Hcc, depending on Global.Setting.ResultView. Save writes
 * a JSON summary, the screenshot, a database row and a PLY file per cloud under MyDir. Each step
 * has its own try, so one failure does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using LotusAPI;
using LotusAPI.Data;
using LotusAPI.Math;
using LotusAPI.MV;
using LotusAPI.Robotics;

namespace WELDEFEN.App.Multiview3DAlign
{
    /// <summary>
    /// GetTable casts Global.Setting.ResultView to this enum, so 0 selects Points and 1 selects
    /// Pose; any other value yields a table with columns and no rows.
    /// </summary>
    public enum ResultViewMode
    {
        Points,
        Pose
    }

    public class Result
    {
        public DateTime Time { get; internal set; }
        public ModelConfig Model { get; internal set; }

        public bool OK { get; set; }
        /// <summary>
        /// Stays 999 until set; saved as "Error" in result.json and as "Fit" in the database row.
        /// </summary>
        public double Fitness { get; set; } = 999;

        /// <summary>
        /// Hccs and Fits are read as parallel lists, where index i of each belongs to view i.
        /// </summary>
        public List<Matrix44d> Hccs { get; set; } = new List<Matrix44d>();
        public List<float> Fits { get; set; } = new List<float>();

        public Matrix44d Hcc { get; set; } = new Matrix44d();

        public List<Pointcloud> Clouds { get; set; } = new List<Pointcloud>();
        public Bitmap ScreenShot { get; set; } = null;

        public Point3f Org { get; set; } = new Point3f(0, 0, 0);
        /// <summary>
        /// The defaults lie 1000 units along X and along Y from the origin.
        /// </summary>
        public Point3f XX { get; set; } = new Point3f(1000, 0, 0);
        public Point3f XY { get; set; } = new Point3f(0, 1000, 0);

        public Result(ModelConfig model)
        {
            Time = DateTime.Now;
            Model = model;
        }

        public DataTable GetTable()
        {
            var table = new DataTable();
            table.Columns.Add(new DataColumn("P", typeof(string)));
            table.Columns.Add(new DataColumn("X", typeof(float)));
            table.Columns.Add(new DataColumn("Y", typeof(float)));
            table.Columns.Add(new DataColumn("Z", typeof(float)));
            // The fifth column, named with a single space, is never filled; rows only set columns
            // 0 to 3.
            table.Columns.Add(new DataColumn(" ", typeof(float)));
            var viewmode = (ResultViewMode)Global.Setting.ResultView;
            switch (viewmode)
            {
                case ResultViewMode.Points:
                    {
                        var row = table.NewRow();
                        row[0] = "ORG";
                        row[1] = Org.X;
                        row[2] = Org.Y;
                        row[3] = Org.Z;
                        table.Rows.Add(row);
                    }
                    {
                        var row = table.NewRow();
                        row[0] = "XX";
                        row[1] = XX.X;
                        row[2] = XX.Y;
                        row[3] = XX.Z;
                        table.Rows.Add(row);
                    }
                    {
                        var row = table.NewRow();
                        row[0] = "XY";
                        row[1] = XY.X;
                        row[2] = XY.Y;
                        row[3] = XY.Z;
                        table.Rows.Add(row);
                    }
                    break;
                case ResultViewMode.Pose:
                    {
                        // Row T holds the translation of Hcc and row R holds its rotation; both
                        // rows build a RobotPose from the same Hcc.
                        var pose = new RobotPose(Hcc);
                        var row = table.NewRow();
                        row[0] = "T";
                        row[1] = (float)pose.X;
                        row[2] = (float)pose.Y;
                        row[3] = (float)pose.Z;
                        table.Rows.Add(row);
                    }
                    {
                        var pose = new RobotPose(Hcc);
                        var row = table.NewRow();
                        row[0] = "R";
                        row[1] = (float)pose.Rx;
                        row[2] = (float)pose.Ry;
                        row[3] = (float)pose.Rz;
                        table.Rows.Add(row);
                    }
                    break;
                default:
                    break;
            }

            return table;
        }

        private string MyDir
        {
            // Recomputed on every access and dependent on OK, giving a path of the form
            // ResultDir/OK|NG/yyyyMMdd/Name/HHmmss. Results for the same model in the same second
            // and state share one directory.
            get { return (string)Global.Setting.ResultDir + (OK ? "/OK" : "/NG") + "/" + Time.ToString("yyyyMMdd") + "/" + Model.Name + "/" + Time.ToString("HHmmss"); }
        }

        public void Save()
        {
            try
            {
                Logger.Info("Saving result @" + MyDir + "...");
                // Creates every missing level of the path, and does nothing if the directory
                // already exists.
                Directory.CreateDirectory(MyDir);

                try
                {
                    Logger.Debug("Saving result data...");
                    var json = new Json();
                    // Serializes only the public instance members of the matrices.
                    json["Hccs"] = JsonUtils.ToJson(Hccs, BindingFlags.Public | BindingFlags.Instance);
                    json["Hcc"] = JsonUtils.ToJson(Hcc, BindingFlags.Public | BindingFlags.Instance);
                    json["Error"] = Fitness;
                    json["OK"] = OK;
                    json["Date"] = Time.ToString("yyyy-MM-dd HH:mm:ss");
                    json.Save(MyDir + "/result.json");
                }
                catch (Exception err) { Logger.Error(err.Message); }

                try
                {
                    Logger.Debug("Saving screenshot...");
                    ScreenShot?.Save(MyDir + "/screenshot.png", ImageFormat.Png);
                }
                catch (Exception err) { Logger.Error(err.Message); }

                try
                {
                    Logger.Debug("Inserting database...");
                    // The row's ID comes from DB.Query.Count(), followed by the overall fit and
                    // pose of Hcc.
                    Row r = DB.MyTable.NewRow();
                    int id = DB.Query.Count();
                    r["ID"] = id;
                    r["Date"] = Time;
                    r["Model"] = Model.Name;
                    r["Result"] = OK ? "OK" : "NG";
                    r["ResultDir"] = MyDir;
                    var pose = new RobotPose(Hcc);
                    r["Fit"] = (float)Fitness;
                    r["X"] = (float)pose.X;
                    r["Y"] = (float)pose.Y;
                    r["Z"] = (float)pose.Z;
                    r["RX"] = (float)pose.Rx;
                    r["RY"] = (float)pose.Ry;
                    r["RZ"] = (float)pose.Rz;
                    // Per-view columns are set only for views that have both an Hccs and a Fits
                    // entry; with DB.ViewCount 4 and two entries in each, the columns of views 2
                    // and 3 are left unset.
                    for (int i = 0; i < DB.ViewCount; i++)
                    {
                        if (Hccs.Count > i && Fits.Count > i)
                        {
                            var hcc = new RobotPose(Hccs[i]);
                            r[DB.GetColNameFit(i)] = (float)Fits[i];
                            r[DB.GetColNameX(i)] = (float)hcc.X;
                            r[DB.GetColNameY(i)] = (float)hcc.Y;
                            r[DB.GetColNameZ(i)] = (float)hcc.Z;
                            r[DB.GetColNameRX(i)] = (float)hcc.Rx;
                            r[DB.GetColNameRY(i)] = (float)hcc.Ry;
                            r[DB.GetColNameRZ(i)] = (float)hcc.Rz;
                        }
                    }
                    DB.MyTable.InsertRow(r);
                }
                catch (Exception err) { Logger.Error(err.Message); }

                Logger.Debug("Saving pointcloud...");
                // Null clouds are skipped but the index is kept in the file name; with cloud 1
                // null, scan_0.ply and scan_2.ply are written.
                for (int i = 0; i < Clouds.Count; i++)
                {
                    try
                    {
                        if (Clouds[i] != null)
                            GObject.WritePLY(MyDir + $"/scan_{i}.ply", Clouds[i]);
                    }
                    catch (Exception err) { Logger.Error(err.Message); }
                }
            }
            catch (Exception err) { Logger.Error(err.Message); }
        }
    }
}
