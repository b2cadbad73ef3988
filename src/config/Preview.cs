/*
 * Preview title and optional image path; the title also heads every packet.
 */
namespace BeAPart.config
{
    class Preview
    {
        public string image;
        public string title;

        public Preview ()
        {
            title = "technical System";
        }
    }
}
