/*
 * Keeps the latest accelerometer and magnetometer readings and turns them into device pitch on
 * request. StartListening registers this object for both sensors, and OnSensorChanged stores each
 * new reading by sensor type. SetInclination combines the two stored readings into a rotation
 * matrix, takes the pitch, and writes it to App.inclination in degrees. GeoTagging calls
 * StopListening and then SetInclination, so the pitch reflects the last readings received.
 */
using Android.Hardware;
using Android.App;
using Android.Content;
using System.Linq;
using Java.Lang;
using Java.Util;
using Xamarin.Forms;

namespace PhotoManager.Droid.Services
{
    public class RotationSensor : Java.Lang.Object, ISensorEventListener
    {
        public SensorManager sensorManager;
        public float[] accelValue = new float[3];
        public float[] magnetValue = new float[3];

        public async void StartListening()
        {
            // sensorManager is set only here, so StartListening must run before StopListening.
            sensorManager = (SensorManager)Forms.Context.GetSystemService(Android.Content.Context.SensorService);
            var sensorAccel = sensorManager.GetDefaultSensor(SensorType.Accelerometer);
            var sensorMagnet = sensorManager.GetDefaultSensor(SensorType.MagneticField);

            // One listener serves both sensors at the Game rate; OnSensorChanged tells them apart
            // by sensor type.
            sensorManager.RegisterListener(this, sensorAccel, SensorDelay.Game);
            sensorManager.RegisterListener(this, sensorMagnet, SensorDelay.Game);

        }
        public async void StopListening()
        {
            sensorManager.UnregisterListener(this);
        }

        public void Dispose()
        {
            base.Dispose();
        }

        public void OnAccuracyChanged(Android.Hardware.Sensor sensor, Android.Hardware.SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type == SensorType.Accelerometer)
            {
                accelValue = e.Values.ToArray();
            }
            else if (e.Sensor.Type == SensorType.MagneticField)
            {
                magnetValue = e.Values.ToArray();
            }
        }

        public void SetInclination()
        {
            var rotationMatrix = new float[9];
            var inclinationMatrix = new float[9];

            // Any zero component is taken as "no reading yet", since both arrays start all zero.
            // App.inclination then keeps its previous value.
            foreach (float item in accelValue)
            {
                if (item == 0)
                    return;
            }

            foreach (float item in magnetValue)
            {
                if (item == 0)
                    return;
            }

            // GetRotationMatrix returns false when no matrix can be derived from the readings, and
            // in that case App.inclination is left unchanged.
            if (SensorManager.GetRotationMatrix(rotationMatrix, inclinationMatrix, accelValue, magnetValue))
            {
                // Get the orientation of the device (azimuth, pitch, roll) based
                // on the rotation matrix. Output units are radians.
                var orientationVals = new float[3];
                orientationVals = SensorManager.GetOrientation(rotationMatrix, orientationVals);

                // Index 1 is pitch. It is scaled from radians to degrees and negated, so a pitch
                // of -0.5 gives about 28.65.
                App.inclination = orientationVals[1] * 57.2957795 * -1;
            }
        }
    }
}
