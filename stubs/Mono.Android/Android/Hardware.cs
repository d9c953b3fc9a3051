// Stand-in for Android.Hardware's sensors: the device's last accelerometer and magnetic field values go to
// each listener when it registers and on each change; the rotation matrix and orientation are computed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Hardware
{
    public enum SensorType { Accelerometer = 1, MagneticField = 2 }
    public enum SensorDelay { Fastest, Game, Ui, Normal }
    public enum SensorStatus { Unreliable, AccuracyLow, AccuracyMedium, AccuracyHigh }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type) { Type = type; }
        public SensorType Type { get; }
    }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, float[] values)
        {
            Sensor = sensor;
            Values = values.ToList();
        }
        public Sensor Sensor { get; }
        public IList<float> Values { get; }
    }

    public interface ISensorEventListener : IDisposable
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public class SensorManager : Java.Lang.Object
    {
        internal static readonly SensorManager Device = new SensorManager();
        readonly Dictionary<SensorType, float[]> last = new Dictionary<SensorType, float[]>();
        readonly List<(ISensorEventListener Listener, Sensor Sensor)> listeners = new List<(ISensorEventListener, Sensor)>();

        /// <summary>
        /// Every type gives a sensor here. Android's GetDefaultSensor returns null when the device
        /// has no sensor of that type.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType type) => new Sensor(type);

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            listeners.Add((listener, sensor));
            if (last.TryGetValue(sensor.Type, out float[] values))
                listener.OnSensorChanged(new SensorEvent(sensor, values));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener) => listeners.RemoveAll(l => l.Listener == listener);

        internal void Report(SensorType type, float[] values)
        {
            last[type] = values;
            foreach (var l in listeners.Where(l => l.Sensor.Type == type).ToList())
                l.Listener.OnSensorChanged(new SensorEvent(l.Sensor, values));
        }

        // R's rows are east (gravity x field), north (up x east) and up, in the device's axes;
        // I rotates the field into the horizontal plane. False when the phone is in free fall or the field lies along gravity.
        public static bool GetRotationMatrix(float[] R, float[] I, float[] gravity, float[] geomagnetic)
        {
            double[] up = Normalise(gravity);
            double[] east = Cross(geomagnetic.Select(v => (double)v).ToArray(), gravity.Select(v => (double)v).ToArray());
            double eastLength = Math.Sqrt(east.Sum(v => v * v));
            // Only a zero gravity vector counts as free fall here. Android also returns false when
            // gravity's magnitude is under a tenth of standard gravity.
            if (up == null || eastLength < 0.1)
                return false;
            east = east.Select(v => v / eastLength).ToArray();
            double[] north = Cross(up, east);
            double[] rows = east.Concat(north).Concat(up).ToArray();
            // Only the 3x3 layout is filled here. Android also accepts 16-element arrays and fills
            // them as a 4x4 matrix.
            if (R != null)
                for (int i = 0; i < 9; i++)
                    R[i] = (float)rows[i];
            if (I != null)
            {
                double[] field = Normalise(geomagnetic);
                double c = field.Zip(north, (a, b) => a * b).Sum();
                double s = field.Zip(up, (a, b) => a * b).Sum();
                float[] inclination = { 1, 0, 0, 0, (float)c, (float)s, 0, (float)-s, (float)c };
                Array.Copy(inclination, I, 9);
            }
            return true;
        }

        // Azimuth, pitch and roll in radians from a rotation matrix.
        public static float[] GetOrientation(float[] R, float[] values)
        {
            values[0] = (float)Math.Atan2(R[1], R[4]);
            values[1] = (float)Math.Asin(-R[7]);
            values[2] = (float)Math.Atan2(-R[6], R[8]);
            return values;
        }

        static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };

        static double[] Normalise(float[] v)
        {
            double length = Math.Sqrt(v.Sum(x => (double)x * x));
            return length == 0 ? null : v.Select(x => x / length).ToArray();
        }
    }
}
