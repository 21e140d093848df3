// Stand-in for the editors, converters, colours and splash window of LotusAPI.Controls and Abeo.Controls.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using LotusAPI.Math;

namespace LotusAPI.Controls.Editors
{
    /// <summary>Picks a file in a dialog.</summary>
    public class FileLocationEditor : UITypeEditor
    {
        readonly string filter;

        public FileLocationEditor(string filter) { this.filter = filter; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dlg = new OpenFileDialog { Filter = filter, FileName = value as string })
                return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : value;
        }
    }

    public class JsonFileLocationEditor : FileLocationEditor
    {
        public JsonFileLocationEditor() : base("JSON files (*.json)|*.json|All files (*.*)|*.*") { }
    }

    public class DirectoryLocationEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dlg = new FolderBrowserDialog { SelectedPath = value as string })
                return dlg.ShowDialog() == DialogResult.OK ? dlg.SelectedPath : value;
        }
    }
}

namespace Abeo.Controls.Editors
{
    public class StlFileLocationEditor : LotusAPI.Controls.Editors.FileLocationEditor
    {
        public StlFileLocationEditor() : base("STL files (*.stl)|*.stl|All files (*.*)|*.*") { }
    }
}

namespace LotusAPI.Controls
{
    /// <summary>Edits a copy of an object in its own PropertyGrid; OK gives the copy back as the new value.</summary>
    public class PropertyEditor_<T> : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var copy = JsonUtils.Read<T>(JsonUtils.ToJson(value));
            using (var form = new Form { Text = typeof(T).Name, Size = new Size(500, 500), StartPosition = FormStartPosition.CenterParent })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(new PropertyGrid { SelectedObject = copy, Dock = DockStyle.Fill });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog() == DialogResult.OK ? copy : value;
            }
        }
    }
}

namespace LotusAPI.Controls.TypeConverter
{
    /// <summary>Shows a point as "x,y,z" text and reads it back.</summary>
    public class PointTypeConverter_<T> : System.ComponentModel.TypeConverter where T : Point3f
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string s)) return base.ConvertFrom(context, culture, value);
            var v = s.Split(',').Select(x => float.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (v.Length != 3) throw new FormatException("A point is written x,y,z");
            return Activator.CreateInstance(typeof(T), v[0], v[1], v[2]);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Point3f p)
                return string.Join(",", new[] { p.X, p.Y, p.Z }.Select(x => x.ToString(CultureInfo.InvariantCulture)));
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

namespace Abeo.Controls.Common
{
    public static class SolarizedColorPalette
    {
        public static readonly Color Red = ColorTranslator.FromHtml("#DC322F");
        public static readonly Color Green = ColorTranslator.FromHtml("#859900");
    }
}

namespace Abeo.Controls.Dialogs
{
    public static class SplashWindow
    {
        /// <summary>Shows a splash with the title for the given time while the form is created, then returns the form.</summary>
        public static T CreateForm_<T>(Image image, string title, bool topMost, int milliseconds) where T : Form, new()
        {
            using (var splash = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(480, 200), TopMost = topMost, BackgroundImage = image })
            {
                splash.Controls.Add(new Label { Text = title, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 24) });
                splash.Show();
                var watch = Stopwatch.StartNew();
                var form = new T();
                while (watch.ElapsedMilliseconds < milliseconds) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                return form;
            }
        }
    }
}
