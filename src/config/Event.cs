/*
 * One configured toggle: its button label and the value sent while it is on.
 */
namespace BeAPart.config
{
    class Event
    {
        public string name;
        public int value;

        public Event( )
        {
            name = "unknown Event";
            value = -1;
        }
    }
}
