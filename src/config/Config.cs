/*
 * Holds the program configuration, read from JSON by Newtonsoft; fields missing from the file keep
 * the constructor's defaults.
 */
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;

namespace BeAPart.config
{
    class Config
    {
        public Preview preview;
        public List<Measure> measures;
        public List<Event> events;
        /// <summary>
        /// Milliseconds slept between send ticks.
        /// </summary>
        public int rate;
        /// <summary>
        /// Initial noise, as a percent of each measure's range.
        /// </summary>
        public int noise;

        public Config( )
        {
            rate = 500;
            noise = 0;
            preview = new Preview ();
            measures = new List <Measure> ();
            events = new List <Event> ();
        }

        static public Config Load( string filename )
        {
            // Returns null for a missing file, and the caller substitutes defaults.
            if ( !File.Exists( filename ) )
                return null;
            string json = File.ReadAllText( filename );
            return JsonConvert.DeserializeObject<Config>( json );
        }
    }
}
