// Stand-in for LotusAPI.MV: point clouds, PLY/STL files and a point-to-point ICP aligner (MathNet.Numerics SVD).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LotusAPI.Math;
using MathNet.Numerics.LinearAlgebra;

namespace LotusAPI.MV
{
    /// <summary>A geometric object: its points (for a mesh, the vertices of its triangles).</summary>
    public class GObject
    {
        public List<Point3f> Points { get; } = new List<Point3f>();

        /// <summary>Reads the x, y, z of each vertex of an ASCII or binary little-endian PLY file.</summary>
        public static GObject ReadPLY(string file)
        {
            var obj = new GObject();
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                string format = "", line;
                int count = 0;
                var props = new List<string[]>();
                bool inVertex = false;
                while ((line = ReadLine(reader)) != "end_header")
                {
                    var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length == 0) continue;
                    if (w[0] == "format") format = w[1];
                    else if (w[0] == "element") { inVertex = w[1] == "vertex"; if (inVertex) count = int.Parse(w[2]); }
                    else if (w[0] == "property" && inVertex) props.Add(w);
                }
                var names = props.Select(p => p.Last()).ToList();
                int ix = names.IndexOf("x"), iy = names.IndexOf("y"), iz = names.IndexOf("z");
                if (ix < 0 || iy < 0 || iz < 0) throw new Exception($"PLY file has no x, y, z: {file}");
                var v = new double[props.Count];
                for (int n = 0; n < count; n++)
                {
                    if (format == "ascii")
                    {
                        var w = ReadLine(reader).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < v.Length; i++) v[i] = double.Parse(w[i], CultureInfo.InvariantCulture);
                    }
                    else if (format == "binary_little_endian")
                        for (int i = 0; i < v.Length; i++) v[i] = ReadValue(reader, props[i][1]);
                    else throw new Exception($"Unsupported PLY format '{format}': {file}");
                    obj.Points.Add(new Point3f((float)v[ix], (float)v[iy], (float)v[iz]));
                }
            }
            return obj;
        }

        static string ReadLine(BinaryReader reader)
        {
            var sb = new StringBuilder();
            for (char c; (c = (char)reader.ReadByte()) != '\n';) sb.Append(c);
            return sb.ToString().Trim();
        }

        static double ReadValue(BinaryReader r, string type)
        {
            switch (type)
            {
                case "char": case "int8": return r.ReadSByte();
                case "uchar": case "uint8": return r.ReadByte();
                case "short": case "int16": return r.ReadInt16();
                case "ushort": case "uint16": return r.ReadUInt16();
                case "int": case "int32": return r.ReadInt32();
                case "uint": case "uint32": return r.ReadUInt32();
                case "float": case "float32": return r.ReadSingle();
                case "double": case "float64": return r.ReadDouble();
                default: throw new Exception($"Unsupported PLY property type '{type}'");
            }
        }

        /// <summary>Writes a binary little-endian PLY file of the points.</summary>
        public static void WritePLY(string file, GObject obj)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(Encoding.ASCII.GetBytes($"ply\nformat binary_little_endian 1.0\nelement vertex {obj.Points.Count}\n" +
                    "property float x\nproperty float y\nproperty float z\nend_header\n"));
                foreach (var p in obj.Points) { w.Write(p.X); w.Write(p.Y); w.Write(p.Z); }
            }
        }

        /// <summary>Reads the triangle vertices of an ASCII or binary STL file.</summary>
        public static GObject ReadSTL(string file)
        {
            var obj = new GObject();
            var bytes = File.ReadAllBytes(file);
            if (bytes.Length >= 84 && bytes.Length == 84 + 50 * BitConverter.ToInt32(bytes, 80))
            {
                for (int t = 0, o = 84; t < BitConverter.ToInt32(bytes, 80); t++, o += 50)
                    for (int k = 0; k < 3; k++)
                        obj.Points.Add(new Point3f(BitConverter.ToSingle(bytes, o + 12 + k * 12),
                            BitConverter.ToSingle(bytes, o + 16 + k * 12), BitConverter.ToSingle(bytes, o + 20 + k * 12)));
                return obj;
            }
            foreach (var line in File.ReadLines(file))
            {
                var w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 4 && w[0] == "vertex")
                    obj.Points.Add(new Point3f(float.Parse(w[1], CultureInfo.InvariantCulture),
                        float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)));
            }
            if (obj.Points.Count == 0) throw new Exception($"Invalid STL file: {file}");
            return obj;
        }
    }

    public class Pointcloud : GObject
    {
        public Pointcloud() { }
        public Pointcloud(GObject obj) { Points.AddRange(obj.Points); }
        public Pointcloud(IEnumerable<Point3f> points) { Points.AddRange(points); }

        public Pointcloud Transform(Matrix44d m) => new Pointcloud(Points.Select(p => m * p));
    }

    /// <summary>Point-to-point ICP: moves a source cloud onto a target cloud.</summary>
    public class ICPAligner
    {
        [Category("ICP")]
        public int MaxIterations { get; set; } = 50;

        /// <summary>Point pairs farther apart than this (mm) are left out.</summary>
        [Category("ICP")]
        public double MaxCorrespondenceDistance { get; set; } = 50;

        /// <summary>Stops when the mean error changes by less than this (mm).</summary>
        [Category("ICP")]
        public double Tolerance { get; set; } = 1e-6;

        /// <summary>The transform T that moves source onto target; fitness is the RMS distance of the pairs after it.</summary>
        public Matrix44d Align(Pointcloud source, Pointcloud target, out double fitness)
        {
            var grid = new Grid(target.Points, MaxCorrespondenceDistance);
            var T = new Matrix44d();
            double last = double.MaxValue;
            fitness = double.MaxValue;
            for (int it = 0; it < MaxIterations; it++)
            {
                var moved = source.Transform(T).Points;
                var pairs = new List<(Point3f, Point3f)>();
                double sum = 0;
                foreach (var p in moved)
                {
                    var q = grid.Nearest(p, out double d2);
                    if (q != null) { pairs.Add((p, q)); sum += d2; }
                }
                if (pairs.Count < 3) throw new Exception("ICP: too few point pairs within MaxCorrespondenceDistance.");
                fitness = System.Math.Sqrt(sum / pairs.Count);
                if (System.Math.Abs(last - fitness) < Tolerance) break;
                last = fitness;
                T = Kabsch(pairs) * T;
            }
            return T;
        }

        /// <summary>The rigid transform that best moves each first point onto its second (least squares).</summary>
        static Matrix44d Kabsch(List<(Point3f P, Point3f Q)> pairs)
        {
            var V = Vector<double>.Build;
            Vector<double> P(Point3f p) => V.Dense(new double[] { p.X, p.Y, p.Z });
            var cp = pairs.Aggregate(V.Dense(3), (s, x) => s + P(x.P)) / pairs.Count;
            var cq = pairs.Aggregate(V.Dense(3), (s, x) => s + P(x.Q)) / pairs.Count;
            var H = Matrix<double>.Build.Dense(3, 3);
            foreach (var (p, q) in pairs) H += (P(p) - cp).OuterProduct(P(q) - cq);
            var svd = H.Svd();
            var D = Matrix<double>.Build.DenseIdentity(3);
            D[2, 2] = System.Math.Sign((svd.VT.Transpose() * svd.U.Transpose()).Determinant());
            var R = svd.VT.Transpose() * D * svd.U.Transpose();
            var t = cq - R * cp;
            return new Matrix44d(R[0, 0], R[0, 1], R[0, 2], t[0], R[1, 0], R[1, 1], R[1, 2], t[1], R[2, 0], R[2, 1], R[2, 2], t[2], 0, 0, 0, 1);
        }

        /// <summary>Target points hashed in cubes of the search radius, for the nearest-point search.</summary>
        class Grid
        {
            readonly Dictionary<(int, int, int), List<Point3f>> cells = new Dictionary<(int, int, int), List<Point3f>>();
            readonly double size;

            public Grid(IEnumerable<Point3f> points, double size)
            {
                this.size = size;
                foreach (var p in points)
                {
                    if (!cells.TryGetValue(Cell(p), out var list)) cells[Cell(p)] = list = new List<Point3f>();
                    list.Add(p);
                }
            }

            (int, int, int) Cell(Point3f p) => ((int)System.Math.Floor(p.X / size), (int)System.Math.Floor(p.Y / size), (int)System.Math.Floor(p.Z / size));

            public Point3f Nearest(Point3f p, out double best)
            {
                var (cx, cy, cz) = Cell(p);
                Point3f found = null;
                best = size * size;
                for (int x = cx - 1; x <= cx + 1; x++)
                    for (int y = cy - 1; y <= cy + 1; y++)
                        for (int z = cz - 1; z <= cz + 1; z++)
                            if (cells.TryGetValue((x, y, z), out var list))
                                foreach (var q in list)
                                {
                                    double d = (p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y) + (p.Z - q.Z) * (p.Z - q.Z);
                                    if (d <= best) { best = d; found = q; }
                                }
                return found;
            }
        }
    }
}
