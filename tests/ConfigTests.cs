/*
 * Checks Config.Load against three inputs: the shipped config.json, a file that leaves most fields
 * out, and a path that does not exist. The second test pins the defaults that apply to each field
 * the JSON omits.
 */
using System.IO;

using BeAPart.config;
using Xunit;

namespace BeAPart.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void LoadsTheShippedConfig()
        {
            // The relative path is resolved against the current directory of the test run.
            Config c = Config.Load( "config.json" );

            Assert.Equal( "Pump station", c.preview.title );
            Assert.Null( c.preview.image );
            Assert.Equal( 500, c.rate );
            Assert.Equal( 5, c.noise );
            Assert.Equal( 3, c.measures.Count );
            Assert.Equal( "Temperature", c.measures[1].name );
            Assert.Equal( -20, c.measures[1].min );
            Assert.Equal( 120, c.measures[1].max );
            Assert.Equal( "°C", c.measures[1].unit );
            Assert.Equal( 2, c.events.Count );
            Assert.Equal( "Maintenance", c.events[1].name );
            Assert.Equal( 2, c.events[1].value );
        }

        [Fact]
        public void LeftOutFieldsKeepTheDefaults()
        {
            string file = Path.GetTempFileName();
            // Rate and noise are absent and the three objects are empty, so every asserted value
            // below must come from a default.
            File.WriteAllText( file, "{ \"preview\": {}, \"measures\": [ {} ], \"events\": [ {} ] }" );
            Config c = Config.Load( file );
            // Deleting before the asserts means a failing assert leaves no temp file behind.
            File.Delete( file );

            Assert.Equal( "technical System", c.preview.title );
            Assert.Equal( 500, c.rate );
            Assert.Equal( 0, c.noise );
            Measure m = Assert.Single( c.measures );
            Assert.Equal( "unknown Measure", m.name );
            Assert.Equal( 0, m.min );
            Assert.Equal( 100, m.max );
            Assert.Equal( "", m.unit );
            Event e = Assert.Single( c.events );
            Assert.Equal( "unknown Event", e.name );
            Assert.Equal( -1, e.value );
        }

        [Fact]
        public void MissingFileGivesNull()
        {
            // Load must return null here rather than throw.
            Assert.Null( Config.Load( Path.Combine( Path.GetTempPath(), "no-such-config.json" ) ) );
        }
    }
}
