using System;
using System.Diagnostics;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace PhotoManager.Tests
{
    // Runs the device stand-in (stubs/Device) as its own process, as `dotnet run --project stubs/Device` does,
    // with a command script on its standard input; its storage folder is a new one for each phone.
    public class Phone
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("phone").FullName;
        public string DataFolder => Directory.CreateDirectory(Path.Combine(Folder, "Documents")).FullName;
        public string Shot => Path.Combine(Folder, "external", "Pictures", "TempPictureFile.jpg");
        public string Locale { get; set; } // the phone's language and region, such as de_DE.UTF-8

        public string Run(params string[] script)
        {
            string build = AppContext.BaseDirectory;
            // The folder above the output, so bin/Debug/net10.0 gives Debug; the device must
            // already be built in that configuration, as Run doesn't build it.
            string configuration = new DirectoryInfo(build).Parent.Name;
            // Five levels up from tests/PhotoManager.Tests/bin/<configuration>/net10.0/ is the
            // repository root.
            string device = Path.GetFullPath(Path.Combine(build, "../../../../../stubs/Device/bin", configuration, "net10.0/Device.dll"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(device);
            start.ArgumentList.Add(Folder);
            if (Locale != null)
                start.Environment["LC_ALL"] = Locale;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", script) + "\n");
                // Closing input ends the script; output is then read to the end before
                // WaitForExit.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Every run fails the test if the app crashed, even where the test checks nothing
                // else.
                Assert.DoesNotContain("app crashed", output);
                return output;
            }
        }

        // A plain JPEG, as a camera or the gallery would hand over.
        public string Jpeg(string name)
        {
            string path = Path.Combine(Folder, name);
            using (var image = new Image<Rgba32>(8, 8))
                image.SaveAsJpeg(path);
            return path;
        }

        // The page printed last: from its "[Name]" line to the end.
        public static string LastPage(string output) => output.Substring(output.LastIndexOf("\n[", StringComparison.Ordinal) + 1);
    }
}
