/*
 * Shared fixture for every test. Reset wipes Global.SettingDir, writes the given general settings
 * and replaces Global's state. It also routes DialogUtils.Show to a recorder that answers with
 * Answer. Global is static and shared, so the assembly attribute turns off parallel test runs.
 * Further helpers write files into the folder, capture console output, and build synthetic point
 * clouds and a full model with its scanners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LotusAPI;
using LotusAPI.Math;
using WELDEFEN.App.Multiview3DAlign;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Multiview3DAlign.Tests
{
    /// <summary>A fresh settings folder for each test, message boxes answered by the test, the log captured.</summary>
    static class TestData
    {
        public static List<string> Dialogs = new List<string>();
        public static DialogResult Answer = DialogResult.Yes;
        public static string Dir => Path.GetFullPath(Global.SettingDir);

        /// <summary>
        /// The settings text lands in the general setting file, which the tests then read through
        /// Global.Init.
        /// </summary>
        public static void Reset(string setting = "{}")
        {
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Global.GeneralSettingFile, setting);
            // A fresh setting object keeps values from an earlier test from carrying over.
            Global.Setting = new Global.MySetting();
            Global.Loading = true;
            Global.Models.Clear();
            Global.Scanners.Clear();
            Dialogs.Clear();
            Answer = DialogResult.Yes;
            // Each dialog's text is recorded and Answer is returned. The caption and buttons are
            // ignored.
            DialogUtils.Show = (text, caption, buttons) => { Dialogs.Add(text); return Answer; };
        }

        public static string Log(Action action)
        {
            // Console.Out is restored in the finally block even if the action throws, so output
            // from later tests is not captured.
            var old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }

        public static string Write(string name, string text)
        {
            var path = Path.Combine(Dir, name);
            // Creates any subfolders in the name, such as Language/ko.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public static string WritePly(string name, IEnumerable<Point3f> points)
        {
            var p = points.ToList();
            // The "R" format with invariant culture writes floats that read back exactly, which
            // the exact Z comparison in HardwareTests relies on.
            return Write(name, $"ply\nformat ascii 1.0\nelement vertex {p.Count}\nproperty float x\nproperty float y\nproperty float z\nend_header\n"
                + string.Concat(p.Select(x => FormattableString.Invariant($"{x.X:R} {x.Y:R} {x.Z:R}\n"))));
        }

        /// <summary>A curved patch of the car body seen by scanner i.</summary>
        public static IEnumerable<Point3f> View(int i)
        {
            // A 40 × 30 grid gives 1200 points. The X offset i * 420 - 840 puts view 0 at -840 to
            // -450 and view 1 at -420 to -30, leaving a gap of 30 between views. The sine phase i
            // gives each view a different surface.
            for (int u = 0; u < 400; u += 10)
                for (int v = 0; v < 300; v += 10)
                    yield return new Point3f(u + i * 420 - 840, v, (float)(40 * Math.Sin(u / 60.0 + i) + 25 * Math.Cos(v / 45.0) + 0.0005 * (u - 200) * (u - 200) + 0.001 * (v - 150) * (v - 150)));
        }

        /// <summary>A model of four views and scanners whose captures are the views moved by motion.</summary>
        public static void CarAndScans(Matrix44d motion, string setting = "")
        {
            // Sets four scanner signatures and limits of ±10 for position and ±3 for rotation. The
            // setting argument is appended inside the object, so it must begin with a comma.
            Reset($"{{'ScannerSettingFile': '{Dir}/camera.json', 'ScannerSignature0': 'SN0', 'ScannerSignature1': 'SN1', 'ScannerSignature2': 'SN2', 'ScannerSignature3': 'SN3'," +
                $"'LowerLimit': {{'X': -10, 'Y': -10, 'Z': -10, 'Rx': -3, 'Ry': -3, 'Rz': -3}}, 'UpperLimit': {{'X': 10, 'Y': 10, 'Z': 10, 'Rx': 3, 'Ry': 3, 'Rz': 3}}{setting}}}");
            var model = Path.Combine(Dir, "model");
            // The views are written in reverse order, so loading must sort them by name.
            for (int i = 3; i >= 0; i--) WritePly($"model/view_{i}.ply", View(i));
            // Each scan is its model view moved by the motion. Camera.json below maps each SN
            // signature to its scan.
            for (int i = 0; i < 4; i++) WritePly($"scan_{i}.ply", View(i).Select(p => motion * p));
            Write("camera.json", "{" + string.Join(",", Enumerable.Range(0, 4).Select(i => $"'SN{i}': {{'File': '{Dir}/scan_{i}.ply'}}")) + "}");
            Write("models.json", $"[{{'ID': 0, 'Name': 'CarA', 'ModelDir': '{model}'}}]");
            Global.Init();
            Global.InitScanners();
        }
    }
}
