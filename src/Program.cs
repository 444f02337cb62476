using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SelvaTro.UI;

namespace SelvaTro
{
    static class Program
    {
        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string fileName, int flags);

        /// <summary>
        /// Under Mono, libgdiplus must load before Magick.Native, and Magick.Native must bind its own
        /// glib/fontconfig (RTLD_NOW | RTLD_DEEPBIND), or the two clash in one process.
        /// </summary>
        public static void PrepareMono()
        {
            new System.Drawing.Bitmap(1, 1).Dispose();
            if (Environment.OSVersion.Platform != PlatformID.Unix) return;
            string arch = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64";
            string folder = Path.GetDirectoryName(typeof(ImageMagick.MagickImage).Assembly.Location);
            dlopen(Path.Combine(folder, "libMagick.Native-Q8-" + arch + ".dll.so"), 2 | 8);
        }

        [STAThread]
        static void Main()
        {
            PrepareMono();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainFrm());
        }
    }
}
