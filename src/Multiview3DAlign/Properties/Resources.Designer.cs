using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace WELDEFEN.App.Multiview3DAlign.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("WELDEFEN.App.Multiview3DAlign.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        internal static Bitmap weldefen_x0 { get { return GetBitmap("weldefen_x0"); } }
        internal static Bitmap camera_24 { get { return GetBitmap("camera_24"); } }
        internal static Bitmap cancel_24 { get { return GetBitmap("cancel_24"); } }
        internal static Bitmap chart_24 { get { return GetBitmap("chart_24"); } }
        internal static Bitmap clear_24 { get { return GetBitmap("clear_24"); } }
        internal static Bitmap clipboard_24 { get { return GetBitmap("clipboard_24"); } }
        internal static Bitmap close_24 { get { return GetBitmap("close_24"); } }
        internal static Bitmap copy_24 { get { return GetBitmap("copy_24"); } }
        internal static Bitmap cpk3_24 { get { return GetBitmap("cpk3_24"); } }
        internal static Bitmap cut_24 { get { return GetBitmap("cut_24"); } }
        internal static Bitmap db_24 { get { return GetBitmap("db_24"); } }
        internal static Bitmap edit_24 { get { return GetBitmap("edit_24"); } }
        internal static Bitmap export_24 { get { return GetBitmap("export_24"); } }
        internal static Bitmap file_24 { get { return GetBitmap("file_24"); } }
        internal static Bitmap generic_icon_24 { get { return GetBitmap("generic_icon_24"); } }
        internal static Bitmap help_24 { get { return GetBitmap("help_24"); } }
        internal static Bitmap home_24 { get { return GetBitmap("home_24"); } }
        internal static Bitmap hwcard_24 { get { return GetBitmap("hwcard_24"); } }
        internal static Bitmap image_24 { get { return GetBitmap("image_24"); } }
        internal static Bitmap load_24 { get { return GetBitmap("load_24"); } }
        internal static Bitmap log_24 { get { return GetBitmap("log_24"); } }
        internal static Bitmap manual_24 { get { return GetBitmap("manual_24"); } }
        internal static Bitmap model_24 { get { return GetBitmap("model_24"); } }
        internal static Bitmap ok_24 { get { return GetBitmap("ok_24"); } }
        internal static Bitmap paste_24 { get { return GetBitmap("paste_24"); } }
        internal static Bitmap pie_24 { get { return GetBitmap("pie_24"); } }
        internal static Bitmap plus_24 { get { return GetBitmap("plus_24"); } }
        internal static Bitmap run_24 { get { return GetBitmap("run_24"); } }
        internal static Bitmap run_24_1 { get { return GetBitmap("run_24_1"); } }
        internal static Bitmap run_24_11 { get { return GetBitmap("run_24_11"); } }
        internal static Bitmap setting_24 { get { return GetBitmap("setting_24"); } }
        internal static Bitmap user_24 { get { return GetBitmap("user_24"); } }
    }
}
