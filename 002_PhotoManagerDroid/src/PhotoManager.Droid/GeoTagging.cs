/*
 * Turns live GPS, compass and tilt readings into the shared App fields that a photo is tagged
 * with, and formats those numbers as EXIF-style strings. startListening starts the location,
 * compass and rotation sources, and its handlers copy each new reading into App.lat, App.lng,
 * App.alt, App.acc and App.bearing. stopListening stops the sources and asks RotationSensor for a
 * final pitch, which it stores in App.inclination. The Convert helpers and CompileComment are
 * stateless and only format values.
 */
using System;
using System.Threading.Tasks;
using Android.Hardware;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using DeviceMotion.Plugin;
using DeviceMotion.Plugin.Abstractions;
using Android.App;
using Android.Content;
using PhotoManager.Droid.Services;
using Xamarin.Forms;

namespace PhotoManager.Droid
{
    public class GeoTagging
    {
        /// <summary>
        /// The plugin singletons and the single RotationSensor are static, so every caller of
        /// startListening and stopListening shares the same sources.
        /// </summary>
        public static IGeolocator locator = CrossGeolocator.Current;
        public static IDeviceMotion motion = CrossDeviceMotion.Current;

        public static RotationSensor rotation = new RotationSensor();
        public static float[] accelValue = new float[9];
        public static float[] magnetValue = new float[9];

        /// <summary>
        /// Copies each non-null fix into App's static position fields; a null Position leaves the
        /// previous values in place.
        /// </summary>
        public static EventHandler<PositionEventArgs> positionChanged = (sender, e) =>
            {
                if (e.Position != null)
                {
                    App.lat = e.Position.Latitude;
                    App.lng = e.Position.Longitude;
                    App.alt = e.Position.Altitude;
                    App.acc = e.Position.Accuracy;
                }
            };

        /// <summary>
        /// Only compass events are kept, with the heading written to App.bearing.
        /// </summary>
        public static SensorValueChangedEventHandler sensorValueChanged = (sender, e) =>
            {
                if (e.SensorType == MotionSensorType.Compass)
                    App.bearing = e.Value.Value.Value;
            };



        public static async Task startListening()
        {
            locator.DesiredAccuracy = 100;
            rotation.StartListening();

            // GPS is started only when App.gpsEnabled is set. It reports at most every 3000 ms or
            // after 0.1 of movement, heading included.
            if (App.gpsEnabled)
                await locator.StartListeningAsync(TimeSpan.FromMilliseconds(3000), 0.1, true);

            motion.Start(MotionSensorType.Compass, MotionSensorDelay.Game);
            // A handler is attached on each call, so calling startListening again adds one more
            // handler that writes the same App fields.
            locator.PositionChanged += (sender, args) =>
            {
                if (args.Position != null)
                {
                    App.lat = args.Position.Latitude;
                    App.lng = args.Position.Longitude;
                    App.alt = args.Position.Altitude;
                    App.acc = args.Position.Accuracy;
                }
            };
            locator.PositionError += (sender, args) =>
            {

            };
            motion.SensorValueChanged += (sender, args) =>
            {
                if (args.SensorType == MotionSensorType.Compass)
                {
                    App.bearing = args.Value.Value.Value;
                }
                else if (args.SensorType == MotionSensorType.Gyroscope)
                {
                    MotionVector val = (MotionVector)args.Value;

                    var xVal = val.X;
                    var yVal = val.Y;
                    var zVal = val.Z;
                }
            };
        }

        public static async Task stopListening()
        {
            // The rotation listener is stopped before SetInclination, so the pitch is computed
            // from the last accelerometer and magnetometer readings held at that moment.
            rotation.StopListening();
            rotation.SetInclination();
            await locator.StopListeningAsync();
            motion.Stop(MotionSensorType.Compass);
            motion.Stop(MotionSensorType.Gyroscope);
        }

        /// <summary>
        /// Drops the sign and returns degrees/1, whole minutes/1 and hundredths of seconds/100. For
        /// example, 12.75 or -12.75 gives degrees 12 and minutes 45.0, so the result is
        /// "12/1,45/1,0/100"; the hemisphere must be recorded separately.
        /// </summary>
        public static string ConvertLat(double lat)
        {
            lat = System.Math.Abs(lat);
            double degrees = System.Math.Floor(lat);
            double minutes = (lat - degrees) * 60;
            double wholeMinutes = System.Math.Floor(minutes);
            double seconds = (minutes - wholeMinutes) * 60;

            return degrees + "/1," + wholeMinutes + "/1," + System.Math.Floor(seconds * 100) + "/100";
        }

        /// <summary>
        /// Same arithmetic as ConvertLat, so the sign of a western longitude is lost here too.
        /// </summary>
        public static string ConvertLng(double lng)
        {
            lng = System.Math.Abs(lng);
            double degrees = System.Math.Floor(lng);
            double minutes = (lng - degrees) * 60;
            double wholeMinutes = System.Math.Floor(minutes);
            double seconds = (minutes - wholeMinutes) * 60;

            return degrees + "/1," + wholeMinutes + "/1," + System.Math.Floor(seconds * 100) + "/100";
        }

        public static string ConvertAcc(double acc)
        {
            // Uses two decimals and the invariant culture, so 5.678 becomes "5.68" with a dot
            // whatever the device locale.
            return acc.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ConvertAlt(double alt)
        {
            // Rounds the absolute altitude to hundredths: -123.456 gives "12346/100", and
            // below-sea-level must be flagged elsewhere.
            return System.Math.Round(System.Math.Abs(alt) * 100) + "/100";
        }

        public static string ConvertBrg(double brg)
        {
            // Floors rather than rounds, so 90.567 gives "9056/100".
            return System.Math.Floor(brg * 100) + "/100";
        }

        public static string ConvertInclination(double incl)
        {
            return incl.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Produces "BELMETOComment::Inclination=&lt;inc&gt;,Accuracy=&lt;acc&gt;", the marker,
        /// comma and equals layout that ParseUserComments splits apart when reading.
        /// </summary>
        public static string CompileComment(string inc, string acc)
        {
            string temp = "";
            temp += "BELMETOComment::";
            temp += "Inclination=" + inc + ",";
            temp += "Accuracy=" + acc;

            return temp;
        }
    }
}
