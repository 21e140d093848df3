// Stand-in for LotusAPI.Math (points, vectors, 4x4 matrices) and LotusAPI.Robotics' RobotPose; MathNet.Numerics inverts.
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace LotusAPI.Math
{
    public class Point3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Point3f operator -(Point3f a, Point3f b) => new Point3f(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3f operator +(Point3f a, Point3f b) => new Point3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public Vector3d ToVector3d() => new Vector3d(X, Y, Z);

        public override string ToString() => $"{X},{Y},{Z}";
    }

    public class Vector3d
    {
        public double X, Y, Z;

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double Length => System.Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>The vector of length 1 along this one (NaN for a zero vector).</summary>
        public Vector3d Unit => new Vector3d(X / Length, Y / Length, Z / Length);

        public Vector3d Cross(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
    }

    /// <summary>A 4x4 homogeneous transform, row-major.</summary>
    public class Matrix44d
    {
        public double[] Data { get; set; }

        public Matrix44d() { Data = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; }

        public Matrix44d(params double[] values)
        {
            if (values.Length != 16) throw new ArgumentException("A 4x4 matrix needs 16 values.");
            Data = values;
        }

        public double this[int row, int col] => Data[row * 4 + col];

        public Matrix44d Inv() => new Matrix44d(Matrix<double>.Build.DenseOfRowMajor(4, 4, Data).Inverse().ToRowMajorArray());

        public static Matrix44d operator *(Matrix44d a, Matrix44d b)
        {
            var m = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++) m[r * 4 + c] += a[r, k] * b[k, c];
            return new Matrix44d(m);
        }

        public static Point3f operator *(Matrix44d m, Point3f p)
        {
            double T(int r) => m[r, 0] * p.X + m[r, 1] * p.Y + m[r, 2] * p.Z + m[r, 3];
            return new Point3f((float)T(0), (float)T(1), (float)T(2));
        }

        /// <summary>Reads the form that JsonUtils.ToJson writes: {"Data": [16 values, row-major]}.</summary>
        public void Read(Json json)
        {
            var data = JsonUtils.Read<double[]>(json["Data"]);
            if (data == null || data.Length != 16) throw new Exception("Invalid matrix: " + json);
            Data = data;
        }

        public override string ToString()
        {
            return string.Join("\n", Enumerable.Range(0, 4).Select(r => string.Join(", ", Enumerable.Range(0, 4).Select(c => this[r, c].ToString("0.000")))));
        }
    }
}

namespace LotusAPI.Robotics
{
    using LotusAPI.Math;

    /// <summary>X, Y, Z in mm and Rx, Ry, Rz in degrees, R = Rz * Ry * Rx.</summary>
    public class RobotPose
    {
        public double X, Y, Z, Rx, Ry, Rz;

        public RobotPose(double x, double y, double z, double rx, double ry, double rz)
        {
            X = x; Y = y; Z = z; Rx = rx; Ry = ry; Rz = rz;
        }

        public RobotPose(Matrix44d m)
        {
            X = m[0, 3]; Y = m[1, 3]; Z = m[2, 3];
            Ry = Deg(System.Math.Asin(System.Math.Max(-1, System.Math.Min(1, -m[2, 0]))));
            Rx = Deg(System.Math.Atan2(m[2, 1], m[2, 2]));
            Rz = Deg(System.Math.Atan2(m[1, 0], m[0, 0]));
        }

        static double Deg(double rad) => rad * 180 / System.Math.PI;

        public Point3f Position => new Point3f((float)X, (float)Y, (float)Z);

        public Matrix44d ToMatrix()
        {
            double a = Rx * System.Math.PI / 180, b = Ry * System.Math.PI / 180, c = Rz * System.Math.PI / 180;
            double ca = System.Math.Cos(a), sa = System.Math.Sin(a), cb = System.Math.Cos(b), sb = System.Math.Sin(b), cc = System.Math.Cos(c), sc = System.Math.Sin(c);
            return new Matrix44d(cc * cb, cc * sb * sa - sc * ca, cc * sb * ca + sc * sa, X,
                                 sc * cb, sc * sb * sa + cc * ca, sc * sb * ca - cc * sa, Y,
                                 -sb, cb * sa, cb * ca, Z,
                                 0, 0, 0, 1);
        }
    }
}
