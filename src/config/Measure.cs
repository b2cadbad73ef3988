/*
 * One configured slider: its display name, its bounds, and a unit appended to its value label.
 */
namespace BeAPart.config
{
    class Measure
    {
        public string name;
        public int min;
        public int max;
        public string unit;

        public Measure ()
        {
            name = "unknown Measure";
            min = 0;
            max = 100;
            unit = "";
        }
    }
}
