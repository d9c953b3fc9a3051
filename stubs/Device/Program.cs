// Stand-in for the phone. `dotnet run --project stubs/Device [folder]` keeps the app's storage (its data
// folder FOLDER/Documents and external Pictures folder FOLDER/external/Pictures) in the folder, launches the MainLauncher activity, prints the shown
// page (with "(location in use)" while the app listens to the GPS) and reads one command a line:
//   tap NAME|#N|TEXT    type NAME|#N TEXT    slide NAME VALUE    back
//   gps LAT LNG ALT ACC    compass DEG    accel X Y Z    magnet X Y Z
// A dialog, the camera or the gallery is printed after "? " and the next line answers it.
// The app's settings and the permissions granted stay in the folder from one launch to the next.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Hardware;
using DeviceMotion.Plugin;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    static class Program
    {
        static readonly Queue<Action> posted = new Queue<Action>();
        static List<VisualElement> shown = new List<VisualElement>();

        // The app's one thread: work posted to it (such as an async void method's exception) runs after each command.
        class OneThread : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "picture-mapper-phone"));
            // The app's data folder (SpecialFolder.Personal) is FOLDER/Documents, its external files FOLDER/external.
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", folder);
            Android.Content.Context.Storage = folder;
            Host.Print = Console.WriteLine;
            Host.Ask = question =>
            {
                Console.WriteLine("? " + question);
                string answer = Console.ReadLine();
                Console.WriteLine("> " + answer);
                return answer;
            };
            SynchronizationContext.SetSynchronizationContext(new OneThread());
            Type launcher = Assembly.Load("PhotoManager.Droid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            try
            {
                Run(() => ((Activity)Activator.CreateInstance(launcher)).Launch());
                PrintPage();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    if (!Run(() => Execute(line.Trim())))
                        return 0;
                    PrintPage();
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("app crashed: " + (e is TargetInvocationException ? e.InnerException : e));
                return 1;
            }
        }

        static bool Run(Func<bool> action)
        {
            bool open = action();
            while (posted.Count > 0)
                posted.Dequeue()();
            return open;
        }

        static bool Run(Action action) => Run(() => { action(); return true; });

        static NavigationPage Navigation => (NavigationPage)Xamarin.Forms.Application.Current.MainPage;

        static bool Execute(string line)
        {
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            double[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToArray();
            int needed = words[0] == "gps" ? 4 : words[0] == "compass" ? 1 : words[0] == "accel" || words[0] == "magnet" ? 3 : 0;
            if (numbers.Length < needed || numbers.Take(needed).Any(double.IsNaN))
            {
                Console.WriteLine(words[0] + " takes " + needed + " numbers");
                return true;
            }
            switch (words[0])
            {
                case "tap":
                    if (Find(rest) is Button button && !button.InputTransparent)
                        button.SendClicked();
                    else
                        Console.WriteLine("nothing to tap: " + rest);
                    break;
                case "type":
                    string[] target = rest.Split(' ', 2);
                    if (Find(target[0]) is Entry entry)
                        Type(entry, target.Length > 1 ? target[1] : "");
                    else
                        Console.WriteLine("no field: " + target[0]);
                    break;
                case "slide":
                    string[] slide = rest.Split(' ');
                    if (!(Find(slide[0]) is Slider slider))
                        Console.WriteLine("no slider: " + slide[0]);
                    else if (slide.Length < 2 || !double.TryParse(slide[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                        Console.WriteLine("slide takes a name and a number");
                    else
                        slider.Value = value;
                    break;
                case "back":
                    if (!Navigation.SendBackButtonPressed())
                    {
                        Console.WriteLine("app closed");
                        return false;
                    }
                    break;
                case "gps":
                    CrossGeolocator.Device.Fix(new Position { Latitude = numbers[0], Longitude = numbers[1], Altitude = numbers[2], Accuracy = numbers[3] });
                    break;
                case "compass":
                    CrossDeviceMotion.Device.Compass(numbers[0]);
                    break;
                case "accel":
                case "magnet":
                    SensorManager.Device.Report(words[0] == "accel" ? SensorType.Accelerometer : SensorType.MagneticField, numbers.Select(n => (float)n).ToArray());
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        // As a user types: tap the field, or the button laid over it, enter the text, leave the field.
        static void Type(Entry entry, string text)
        {
            if (entry.Keyboard == Keyboard.Numeric && text.Any(c => "0123456789.-".IndexOf(c) < 0))
            {
                Console.WriteLine("the numeric keyboard can't type: " + text);
                return;
            }
            if (entry.InputTransparent && entry.Parent is Grid grid)
            {
                Button cover = grid.Children.Skip(grid.Children.IndexOf(entry) + 1).OfType<Button>()
                    .LastOrDefault(b => b.IsVisible && !b.InputTransparent && Grid.GetRow(b) == Grid.GetRow(entry) && Grid.GetColumn(b) == Grid.GetColumn(entry));
                cover?.SendClicked();
            }
            entry.Focus();
            entry.Text = text;
            entry.Unfocus();
        }

        // By number of the last print, by x:Name, else the topmost button showing the text.
        static VisualElement Find(string target)
        {
            if (target.StartsWith("#") && int.TryParse(target.Substring(1), out int n))
                return n >= 1 && n <= shown.Count ? shown[n - 1] : null;
            var visible = Visible(Navigation.CurrentPage).ToList();
            return visible.FirstOrDefault(e => e.StyleId == target)
                ?? visible.OfType<Button>().LastOrDefault(b => b.Text?.Trim() == target.Trim());
        }

        static IEnumerable<VisualElement> Visible(Element element)
        {
            if (element is VisualElement v)
            {
                if (!v.IsVisible)
                    yield break;
                yield return v;
            }
            foreach (Element child in element.LogicalChildren)
                foreach (VisualElement d in Visible(child))
                    yield return d;
        }

        static void PrintPage()
        {
            Page page = Navigation.CurrentPage;
            Host.Rendered?.Invoke(page);
            Console.WriteLine("[" + page.GetType().Name + "]" + (CrossGeolocator.Current.IsListening ? " (location in use)" : ""));
            shown = Visible(page).Where(e => e is Label l ? !string.IsNullOrEmpty(l.Text) : e is Entry || e is Slider || e is Button b && !b.InputTransparent).ToList();
            for (int i = 0; i < shown.Count; i++)
                Console.WriteLine("#" + (i + 1) + " " + Describe(shown[i]));
        }

        // The native field its renderer drew without a background.
        static bool Borderless(Entry entry)
            => Xamarin.Forms.Platform.Android.Platform.GetRenderer(entry) is Xamarin.Forms.Platform.Android.EntryRenderer r && r.Control.Background == null;

        static string Describe(VisualElement e)
        {
            string name = e.StyleId == null ? "" : " " + e.StyleId;
            switch (e)
            {
                case Label l: return "label" + name + " \"" + l.Text + "\"";
                case Entry t: return "entry" + name + (string.IsNullOrEmpty(t.Text) ? " (" + t.Placeholder + ")" : " \"" + t.Text + "\"") + (Borderless(t) ? " [borderless]" : "");
                case Slider s: return "slider" + name + " " + s.Value.ToString(CultureInfo.InvariantCulture) + " [" + s.Minimum + ".." + s.Maximum + "]";
                default:
                    // A button showing no text and no image shows its colour.
                    var b = (Button)e;
                    Color c = b.BackgroundColor;
                    return "button" + name + (!string.IsNullOrEmpty(b.Text) ? " \"" + b.Text + "\""
                        : b.Image == null && c.A > 0 ? string.Format(" #{0:X2}{1:X2}{2:X2}", (int)Math.Round(c.R * 255), (int)Math.Round(c.G * 255), (int)Math.Round(c.B * 255)) : "");
            }
        }
    }
}
