using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Ixvalia.Pni.Converters
{
    public static class SystemUtility
    {
        /// <summary>
        /// Opens a file or URL with the program the operating system has registered for it: shell
        /// execute on Windows, xdg-open on Linux, open on macOS. On any other platform nothing is opened.
        /// </summary>
        public static void OpenDocumentWithSystemDefault(string path)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", new[] { path });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", new[] { path });
            }
        }
    }
}
