/*
 * The main window puts a model selector, the Run, Settings and Models buttons and an OK/NG label
 * above a read-only result grid. On load it initialises global state, the PLC, robots and
 * scanners, then fills the selector from Global.Models. Run passes the chosen model to the static
 * Align, which captures every scanner, aligns the scans to the model's views and judges the pose.
 * The window then shows the result table, takes a screenshot and saves the result. Settings pauses
 * the hardware while its property grid is open, and Models edits the shared model list before the
 * selector is rebuilt.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LotusAPI;
using LotusAPI.MV;
using LotusAPI.Robotics;

namespace WELDEFEN.App.Multiview3DAlign
{
    /// <summary>
    /// The main window: the model to use, Run, Settings, Models and the last result.
    /// </summary>
    public class FormMain : Form
    {
        readonly StringResource Strings = new StringResource();
        readonly ComboBox cbModel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        readonly Label lbResult = new Label { AutoSize = true, Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold) };
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public FormMain()
        {
            Text = Application.ProductName;
            Size = new Size(800, 500);
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.Add(cbModel);
            bar.Controls.Add(NewButton("Run", (s, e) => RunClicked()));
            bar.Controls.Add(NewButton("Settings", (s, e) => ShowSettings()));
            bar.Controls.Add(NewButton("Models", (s, e) => ShowModels()));
            bar.Controls.Add(lbResult);
            Controls.Add(grid);
            // WinForms docks the last-added control first, so the top bar takes its strip before
            // the grid fills the rest instead of being covered by it.
            Controls.Add(bar);

            Load += (s, e) =>
            {
                Global.Init();
                Global.InitPLC();
                Global.InitRobots();
                Global.InitScanners();
                FillModels();
            };
            FormClosing += (s, e) =>
            {
                // Declining cancels the close, so the window stays open and Global.Terminate is
                // not called.
                if (DialogUtils.AskForPermission(Strings.Ask_CloseConfirm)) Global.Terminate();
                else e.Cancel = true;
            };
        }

        static Button NewButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        void FillModels()
        {
            cbModel.Items.Clear();
            cbModel.Items.AddRange(Global.Models.ToArray());
            // With no models nothing is selected, and Run then fails with "No model is selected!".
            if (cbModel.Items.Count > 0) cbModel.SelectedIndex = 0;
        }

        /// <summary>
        /// Captures the scans in the common coordinate system, aligns them to the model by the setting's strategy and judges the pose.
        /// </summary>
        public static Result Align(ModelConfig model)
        {
            var result = new Result(model);
            for (int i = 0; i < Global.ScannerCount; i++)
            {
                Global.AssertScannerConnect(i);
                // Each capture is moved into common coordinates by its scanner's MatrixS2CC, so
                // Clouds[i] pairs with views[i] and later with Hccs[i].
                result.Clouds.Add(Global.Scanners[i].Capture().Transform(Global.GetRobotScannerConfig(i).MatrixS2CC));
            }
            // Null Pointclouds makes the expression null, which is not false, so it throws; any
            // null view makes Any true and also throws.
            if (model.Pointclouds?.Any(x => x == null) != false) throw new Exception($"Model[{model}] has no views!");
            // Each model view is shifted by its own offset, which requires Pointclouds and Offsets
            // to hold at least ScannerCount entries.
            var views = Enumerable.Range(0, Global.ScannerCount)
                .Select(i => new Pointcloud(model.Pointclouds[i].Points.Select(p => p + model.Offsets[i]))).ToList();

            if ((AlignmentMethod)Global.Setting.AlignmentStrategy == AlignmentMethod.CombinedAlignment)
            {
                // The merged model cloud is built once and cached on the model, so later runs
                // reuse it.
                if (model.CombinedCloud == null) model.CombinedCloud = new Pointcloud(views.SelectMany(x => x.Points));
                result.Hcc = Global.Aligner.Align(new Pointcloud(result.Clouds.SelectMany(x => x.Points)), model.CombinedCloud, out double fit).Inv();
                result.Fitness = fit;
            }
            else
            {
                for (int i = 0; i < Global.ScannerCount; i++)
                {
                    result.Hccs.Add(Global.Aligner.Align(result.Clouds[i], views[i], out double fit).Inv());
                    result.Fits.Add((float)fit);
                }
                var poses = result.Hccs.Select(x => new RobotPose(x)).ToList();
                // The per-scanner transforms are averaged component by component as poses, e.g. Rz
                // values of 10 and 20 give 15.
                result.Hcc = new RobotPose(poses.Average(p => p.X), poses.Average(p => p.Y), poses.Average(p => p.Z),
                    poses.Average(p => p.Rx), poses.Average(p => p.Ry), poses.Average(p => p.Rz)).ToMatrix();
                result.Fitness = result.Fits.Average();
            }

            // A lower fitness is better: with MaxError 0.5 a fitness of exactly 0.5 still passes,
            // but only if Hcc is also within the limits.
            result.OK = result.Fitness <= Global.Setting.MaxError && Global.IsInLimit(result.Hcc);
            // The reference positions are mapped through the final transform to give the located
            // origin and axis points.
            result.Org = result.Hcc * Global.PoseORG.Position;
            result.XX = result.Hcc * Global.PoseXX.Position;
            result.XY = result.Hcc * Global.PoseXY.Position;
            return result;
        }

        void RunClicked()
        {
            try
            {
                if (!(cbModel.SelectedItem is ModelConfig model)) throw new Exception("No model is selected!");
                var result = Align(model);
                grid.DataSource = result.GetTable();
                lbResult.Text = result.OK ? "OK" : "NG";
                // The colour map is looked up with the label text, so it needs both "OK" and "NG"
                // keys.
                lbResult.ForeColor = Global.ChartColorMap[lbResult.Text];
                Refresh();
                // Repainting and pumping messages first makes the new grid and label visible
                // before the window area is copied from the screen.
                Application.DoEvents();
                result.ScreenShot = new Bitmap(Width, Height);
                using (var g = Graphics.FromImage(result.ScreenShot)) g.CopyFromScreen(Location, Point.Empty, Size);
                result.Save();
            }
            catch (Exception err)
            {
                Logger.Error(err.Message);
                DialogUtils.ShowErrMsg(err.Message);
            }
        }

        static void ShowDialog(string title, params Control[] controls)
        {
            using (var form = new Form { Text = title, Size = new Size(600, 700), StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.AddRange(controls);
                form.ShowDialog();
            }
        }

        void ShowSettings()
        {
            Global.PauseHardware();
            try { ShowDialog("Settings", new PropertyGrid { SelectedObject = Global.Setting, Dock = DockStyle.Fill }); }
            finally { Global.ResumeHardware(); }
        }

        void ShowModels()
        {
            var list = new ListBox { Dock = DockStyle.Left, Width = 180 };
            var props = new PropertyGrid { Dock = DockStyle.Fill };
            void Fill()
            {
                list.Items.Clear();
                list.Items.AddRange(Global.Models.ToArray());
            }
            list.SelectedIndexChanged += (s, e) => props.SelectedObject = list.SelectedItem;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            bar.Controls.Add(NewButton("Add", (s, e) =>
            {
                // The new ID is one past the largest existing ID, or 0 for an empty list; IDs 0
                // and 3 give 4.
                Global.Models.Add(new ModelConfig { ID = Global.Models.Select(x => x.ID + 1).DefaultIfEmpty(0).Max() });
                Fill();
            }));
            bar.Controls.Add(NewButton("Remove", (s, e) =>
            {
                // With nothing selected the list is only refilled.
                if (list.SelectedItem is ModelConfig model) Global.Models.Remove(model);
                Fill();
            }));
            bar.Controls.Add(NewButton("Save", (s, e) => { Global.SaveModels(); Fill(); }));
            Fill();
            ShowDialog("Models", props, list, bar);
            // The main selector is rebuilt after the dialog closes so that added or removed models
            // show up, and the selection resets to the first model.
            FillModels();
        }
    }
}
