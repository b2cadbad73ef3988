/*
 * Couples a slider with a name label and a value label, and samples the slider into an integer
 * with optional upward noise. Update reads the slider, adds noise, clamps and truncates the result
 * into LastValue, then UpdateValueLabel refreshes the label, stamps the time and raises
 * OnValueChanged. The noise level and the random source are static and shared by every group.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BeAPart
{
    class MeasureGroup
    {
        public delegate void ValueChangedEvent (MeasureGroup o);

        /// <summary>
        /// Starts with an empty handler so Invoke always has a target.
        /// </summary>
        public event ValueChangedEvent OnValueChanged = (MeasureGroup c) => { };

        public Label lname;

        public Label lvalue;
        public Slider value;
        public string unit;

        private long timestamp;
        private int val;
        private string name;

        private static float noise = 0f;
        private static Random rand = new Random ();

        public MeasureGroup ()
        {
            lname = new Label ();
            lvalue = new Label ();
            value = new Slider ();
            value.Margin = new Thickness ( 0, 4, 0, 4 );

            name = "";

            value.ValueChanged += ( object o, RoutedPropertyChangedEventArgs<double> e ) => {
                UpdateValueLabel ();
            };
        }

        public static void SetNoise( float n )
        {
            noise = n;
        }

        public long TimeStamp
        {
            get { return timestamp; }
        }

        public int LastValue
        {
            get { return val; }
        }

        public string Name
        {
            get { return name; }
            set {
                this.lname.Content = value;
                name = value;
            }
        }

        public void Update ()
        {
            double v = value.Value;

            double range = value.Maximum - value.Minimum;
            // Noise only adds: with a 0..100 range, noise 10 and the slider at 95, the result lies
            // in 95..105 before clamping, so it reaches the maximum of 100 about half the time.
            double noisyValue = v + noise / 100 * range * rand.NextDouble ();

            noisyValue = Math.Min (value.Maximum, Math.Max (value.Minimum, noisyValue));
            // The cast truncates, so 57.9 becomes 57.
            val = (int)noisyValue;

            UpdateValueLabel ();
        }

        public void UpdateValueLabel ()
        {
            timestamp = DateTime.UtcNow.Ticks;
            var str = LastValue.ToString ();
            if ( unit != null ) {
                str = string.Format ("{0} {1}", LastValue, unit);
            }
            this.lvalue.Content = str;

            OnValueChanged.Invoke ( this );
        }
    }
}
