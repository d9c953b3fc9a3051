// Stand-in for Plugin.Geolocator and DeviceMotion.Plugin: the device's last GPS fix and compass
// heading go to each listener when it starts listening and on each change. Without the location
// permission, listening doesn't start and no position is delivered.
using System;
using System.Threading.Tasks;
using DeviceMotion.Plugin.Abstractions;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs { }

    public class ListenerSettings { }

    public interface IGeolocator
    {
        double DesiredAccuracy { set; }
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        internal static readonly Geolocator Device = new Geolocator();
        public static IGeolocator Current => Device;

        internal class Geolocator : IGeolocator
        {
            Position last;
            EventHandler<PositionEventArgs> changed;

            /// <summary>
            /// Ignored here; the plugin passes it on as the accuracy asked of the location
            /// provider.
            /// </summary>
            public double DesiredAccuracy { set { } }
            public bool IsListening { get; private set; }

            public event EventHandler<PositionEventArgs> PositionChanged
            {
                add
                {
                    // A new handler at once gets the last fix while listening; the plugin's event
                    // replays nothing.
                    changed += value;
                    if (IsListening && last != null)
                        value(this, new PositionEventArgs(last));
                }
                remove { changed -= value; }
            }

            /// <summary>
            /// Handlers are dropped and no error is ever raised, unlike the plugin, which raises it
            /// when getting a location fails.
            /// </summary>
            public event EventHandler<PositionErrorEventArgs> PositionError { add { } remove { } }

            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
            {
                if (Permissions.PermissionsImplementation.Status(Permissions.Abstractions.Permission.LocationWhenInUse) != Permissions.Abstractions.PermissionStatus.Granted)
                    return Task.FromResult(false);
                IsListening = true;
                Fix(last);
                return Task.FromResult(true);
            }

            public Task<bool> StopListeningAsync()
            {
                IsListening = false;
                return Task.FromResult(true);
            }

            internal void Fix(Position position)
            {
                last = position;
                if (IsListening && position != null)
                    changed?.Invoke(this, new PositionEventArgs(position));
            }
        }
    }
}

namespace DeviceMotion.Plugin.Abstractions
{
    public enum MotionSensorType { Accelerometer, Gyroscope, Magnetometer, Compass }
    public enum MotionSensorDelay { Fastest, Game, Ui, Default }

    public class MotionValue
    {
        public double? Value { get; set; }
    }

    public class MotionVector : MotionValue
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class SensorValueChangedEventArgs : EventArgs
    {
        public MotionSensorType SensorType { get; set; }
        public MotionValue Value { get; set; }
    }

    public delegate void SensorValueChangedEventHandler(object sender, SensorValueChangedEventArgs e);

    public interface IDeviceMotion
    {
        event SensorValueChangedEventHandler SensorValueChanged;
        void Start(MotionSensorType sensorType, MotionSensorDelay interval = MotionSensorDelay.Default);
        void Stop(MotionSensorType sensorType);
    }
}

namespace DeviceMotion.Plugin
{
    public static class CrossDeviceMotion
    {
        internal static readonly Motion Device = new Motion();
        public static IDeviceMotion Current => Device;

        internal class Motion : IDeviceMotion
        {
            double? heading;
            bool compassOn;
            SensorValueChangedEventHandler changed;

            public event SensorValueChangedEventHandler SensorValueChanged
            {
                add
                {
                    // As with positions, a new handler at once gets the last heading, which the
                    // plugin doesn't do.
                    changed += value;
                    if (compassOn && heading != null)
                        value(this, Reading());
                }
                remove { changed -= value; }
            }

            public void Start(MotionSensorType sensorType, MotionSensorDelay interval = MotionSensorDelay.Default)
            {
                // Only the compass runs here; the plugin also starts the accelerometer, gyroscope
                // and magnetometer.
                if (sensorType != MotionSensorType.Compass)
                    return;
                compassOn = true;
                Compass(heading);
            }

            public void Stop(MotionSensorType sensorType)
            {
                if (sensorType == MotionSensorType.Compass)
                    compassOn = false;
            }

            internal void Compass(double? degrees)
            {
                heading = degrees;
                if (compassOn && heading != null)
                    changed?.Invoke(this, Reading());
            }

            SensorValueChangedEventArgs Reading() => new SensorValueChangedEventArgs
            {
                SensorType = MotionSensorType.Compass,
                Value = new MotionValue { Value = heading }
            };
        }
    }
}
