/*
 * Builds transforms between a frame defined by three points (ORG, XX, XY) and a calibrated
 * scanner. Init first calls ComputeMatrix, which turns the points into MatrixCC2B. It then
 * optionally reads MatrixS2B from the "Y" entry of a JSON calibration file. Finally it chains them
 * into MatrixS2CC = inverse(MatrixCC2B) × MatrixS2B. The matrices are JsonSkip and recomputed on
 * each Init. Errors are logged, and also shown in a dialog unless Global.Loading is set.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using LotusAPI;
using LotusAPI.Controls.Editors;
using LotusAPI.Controls.TypeConverter;
using LotusAPI.Math;
using LotusAPI.MV;
using LotusAPI.Robotics;

namespace WELDEFEN.App.Multiview3DAlign
{
    [JsonSerializable]
    public class RobotScannerConfig
    {
        #region # PROPERTIES #

        [JsonSkip]
        [ReadOnly(true)]
        [Category("INFO")]
        public Matrix44d MatrixCC2B { get; set; } = new Matrix44d();

        [JsonSkip]
        [ReadOnly(true)]
        [Category("INFO")]
        public Matrix44d MatrixB2CC
        {
            // Recomputed as a fresh inverse on every get, and null when MatrixCC2B is null.
            get { return MatrixCC2B?.Inv(); }
        }

        [Category("INFO")]
        [JsonSkip]
        [ReadOnly(true)]
        public Matrix44d MatrixS2B { get; set; } = new Matrix44d();

        [Category("INFO")]
        [JsonSkip]
        [ReadOnly(true)]
        public Matrix44d MatrixS2CC { get; set; } = new Matrix44d();

        [Category("COMMON COORDINATE")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f ORG { get; set; } = new Point3f(0, 0, 0);

        [Category("COMMON COORDINATE")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f XX { get; set; } = new Point3f(1, 0, 0);

        [Category("COMMON COORDINATE")]
        [TypeConverter(typeof(PointTypeConverter_<Point3f>))]
        public Point3f XY { get; set; } = new Point3f(0, 1, 0);

        [Category("ABEO")]
        [Editor(typeof(JsonFileLocationEditor), typeof(UITypeEditor))]
        public string RobotScannerCalibFile { get; set; } = "";

        #endregion

        /// <summary>
        /// The X axis points from ORG to XX, Z is X crossed with the ORG→XY direction, and Y is
        /// then recomputed as Z×X so the three axes are perpendicular even when XY is not exactly
        /// square to XX. With ORG (0,0,0), XX (1,0,0) and XY (1,1,0): dY starts at (0.707,0.707,0),
        /// dZ = (0,0,1), and dY becomes (0,1,0).
        /// </summary>
        internal void ComputeMatrix()
        {
            var dX = (XX - ORG).ToVector3d().Unit;
            var dY = (XY - ORG).ToVector3d().Unit;
            var dZ = dX.Cross(dY).Unit;
            dY = dZ.Cross(dX).Unit;

            // Reset before the check, so a rejected set of points does not leave the previous
            // frame in MatrixCC2B.
            MatrixCC2B = new Matrix44d();
            // Any NaN component in the three axes rejects the points; the caller only logs or
            // shows the resulting error.
            if (double.IsNaN(dX.X) || double.IsNaN(dX.Y) || double.IsNaN(dX.Z) ||
                double.IsNaN(dY.X) || double.IsNaN(dY.Y) || double.IsNaN(dY.Z) ||
                double.IsNaN(dZ.X) || double.IsNaN(dZ.Y) || double.IsNaN(dZ.Z))
                throw new Exception("Invalid common coordinate points!");
            // The columns are the X, Y and Z axes with ORG as the translation, so the matrix maps
            // frame coordinates into the coordinates the three points were given in; the default
            // points give an identity rotation at the origin.
            MatrixCC2B = new Matrix44d(dX.X, dY.X, dZ.X, ORG.X,
                                       dX.Y, dY.Y, dZ.Y, ORG.Y,
                                       dX.Z, dY.Z, dZ.Z, ORG.Z,
                                       0, 0, 0, 1);

            Logger.Debug("H_CC2B=\n" + MatrixCC2B);
        }

        internal void Init()
        {
            try
            {
                ComputeMatrix();

                // The calibration file is optional; when it is not given, MatrixS2B keeps its
                // current value.
                if (RobotScannerCalibFile != "")
                {
                    var json = Json.ReadFromFile(RobotScannerCalibFile);
                    if (json == null || json.IsNull || !json.Contains("Y"))
                        throw new Exception("Invalid robot scanner calib file! (" + RobotScannerCalibFile + ")");
                    // Reads the "Y" entry into the existing MatrixS2B instance instead of
                    // replacing it.
                    MatrixS2B.Read(json["Y"]);

                    Logger.Debug("H_S2B=\n" + MatrixS2B);
                }

                // Depends on ComputeMatrix having run first. A point in scanner coordinates passes
                // through MatrixS2B and then MatrixB2CC. If an earlier step threw, this line is
                // skipped and MatrixS2CC keeps its old value.
                MatrixS2CC = MatrixB2CC * MatrixS2B;
                Logger.Debug("H_S2CC=\n" + MatrixS2CC);
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
                // While Global.Loading is true the error is only logged, with no dialog.
                if (!Global.Loading) DialogUtils.ShowErrMsg(err.Message);
            }
        }

        public override string ToString()
        {
            // Prints the inverse matrix, MatrixB2CC, not MatrixCC2B.
            return MatrixB2CC.ToString();
        }
    }
}
