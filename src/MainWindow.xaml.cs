/*
 * Builds the window from a JSON configuration and streams its state over TCP. The constructor
 * fills three parallel measure columns, a row of toggle event buttons and a preview, then starts a
 * background thread. Every rate milliseconds that thread has the UI thread resample all measures
 * and, while a client is connected, writes one binary packet of title, event values and samples to
 * the socket. The connect button sets and clears the shared client, and closing the window ends
 * the loop and joins the thread.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using BeAPart.config;

namespace BeAPart
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private List<MeasureGroup> measures;
        private List<EventButton> eventbuttons;
        private TcpClient client;
        private System.Threading.Thread thread;
        private int rate;
        private bool sending;
        private string eid;

        public MainWindow()
        {
            var cfile = "config.json";
            string[] args = Environment.GetCommandLineArgs();
            // The first argument is the program path; a second one replaces config.json only if
            // that file exists.
            if ( args.Length > 1 ) {
                if ( File.Exists( args[ 1 ] ) ) {
                    cfile = args[1];
                }
            }

            // Load returns null for a missing file, so the defaults apply: a 500 ms rate and no
            // measures or events.
            Config c = Config.Load(cfile) ?? new Config();
            MeasureGroup.SetNoise( c.noise );
            eid = c.preview.title ?? "";
            measures = new List<MeasureGroup>();
            eventbuttons = new List<EventButton>();

            // Must run before the Set* calls, which fill the named panels this creates.
            InitializeComponent();

            SetMeasures( c );
            SetEvents( c );
            SetPreview( c );

            rate = c.rate;
            thread = new System.Threading.Thread( this.Send );
            thread.Start();
        }

        void Send()
        {
            sending = true;
            while ( sending ) {
                System.Threading.Thread.Sleep( rate );
                // Rechecked after sleeping, so a window closed during the sleep queues no work on
                // a dispatcher that is shutting down.
                if ( sending ) {
                    // Sliders and labels belong to the UI thread, so sampling runs there and is
                    // waited for before serializing.
                    Dispatcher.Invoke( () => {
                        measures.ForEach( m => m.Update() );
                    } );
                }

                if ( isConnected ) {
                    var data = Serialize();
                    // Write errors are swallowed; the loop keeps ticking, and isConnected decides
                    // whether later ticks write.
                    try {
                        client.GetStream().Write( data, 0, data.Length );
                    }
                    catch ( Exception ) {
                        // ignore
                    }
                }
            }
        }

        private void SetPreview( Config c )
        {
            this.LPreview.Content = c.preview.title ?? "";
            if ( c.preview.image != null && File.Exists( c.preview.image ) ) {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                // The Uri needs an absolute path, so a relative path is resolved against the
                // current directory; OnLoad reads the whole file at EndInit.
                bitmap.UriSource = new Uri( Path.GetFullPath( c.preview.image ) );
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                this.ImgPreview.Source = bitmap;
            }
        }

        private void SetEvents( Config c )
        {
            this.spevents.Children.Clear();
            foreach ( var evt in c.events ) {
                var button = new Button();
                button.Content = evt.name;

                var evtButton = new EventButton( button, evt.value );

                this.spevents.Children.Add( button );
                this.eventbuttons.Add( evtButton );
            }
        }

        private void SetMeasures( Config c )
        {
            // The name, slider and value label of one measure go into three separate panels, so
            // row i of each panel is the same measure.
            this.spmname.Children.Clear();
            this.spmunit.Children.Clear();
            this.spmslider.Children.Clear();

            foreach ( Measure measure in c.measures ) {
                MeasureGroup m = new MeasureGroup();
                m.value.Minimum = measure.min;
                m.value.Maximum = measure.max;
                m.Name = measure.name;
                m.unit = measure.unit;

                this.spmname.Children.Add( m.lname );
                this.spmslider.Children.Add( m.value );
                this.spmunit.Children.Add( m.lvalue );

                // Shows LastValue, which stays 0 until the first sampling tick.
                m.UpdateValueLabel();
                this.measures.Add( m );
            }
        }

        private byte[] Serialize()
        {
            // Packet layout in BinaryWriter's little-endian order: title string, event count and
            // measure count as Int32, Unix time in milliseconds as Int64, one Int32 per event,
            // then a name string and an Int32 sample per measure. Example: an empty title, one
            // event and no measures give 1+4+4+8+4 = 21 bytes.
            MemoryStream stream = new MemoryStream();
            var writer = new BinaryWriter(stream);

            // BinaryWriter writes strings length-prefixed, and throws on null; a null config title
            // was already replaced by "" in the constructor.
            writer.Write( eid );
            writer.Write( eventbuttons.Count );
            writer.Write( measures.Count );

            writer.Write( DateTimeOffset.Now.ToUnixTimeMilliseconds() );

            foreach ( var evt in eventbuttons ) {
                int value = evt.Value;
                // An event that is off is sent as 0, whatever its configured value.
                if ( !evt.State )
                    value = 0;
                writer.Write( value );
            }

            foreach ( var measure in measures ) {
                writer.Write( measure.Name );
                writer.Write( measure.LastValue );
            }

            // Read before Close, which closes the stream too; GetBuffer returns the whole backing
            // array, which can be longer than the data, so only size bytes are copied.
            long size = stream.Position;
            writer.Close();

            byte[] data = new byte[size];
            Array.Copy( stream.GetBuffer(), data, size );

            return data;
        }

        private void Disconnect()
        {
            client.Close();
            BtnConnect.Content = "Connect";
            // A null client makes isConnected false, so the send thread stops writing.
            client = null;

            TBHost.IsEnabled = true;
        }

        private bool isConnected
        {
            get { return client != null && client.Connected; }
        }

        private async Task<bool> Connect()
        {
            // Expects host:port; without exactly one colon or with a non-numeric port, port 8000
            // is used with the text before the first colon as host, so "localhost" connects to
            // localhost:8000.
            string[] parts = TBHost.Text.Split(':');
            int port;
            if ( parts.Length != 2 || !int.TryParse( parts[1], out port ) )
                port = 8000;

            var c = new TcpClient();
            try {
                await c.ConnectAsync( parts[0], port );
            }
            catch ( Exception ex ) when ( ex is SocketException || ex is ArgumentException ) {
                // A failed connect, a bad host or a port above 65535 leaves it unconnected.
                c.Close();
                return false;
            }

            client = c;
            BtnConnect.Content = "Disconnect";

            TBHost.IsEnabled = false;
            return true;
        }

        private async void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while connecting, so a second click cannot start a parallel attempt.
            BtnConnect.IsEnabled = false;
            if ( isConnected ) {
                Disconnect();
                BtnConnect.IsEnabled = true;
                return;
            }

            await Connect();
            BtnConnect.IsEnabled = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Lets the send loop end after its current sleep; Dispatcher_ShutdownFinished then
            // joins the thread.
            sending = false;
            try {
                if ( client != null )
                    client.Close();
            }
            catch ( Exception ) {
                // ignore
            }

            Dispatcher.ShutdownFinished += Dispatcher_ShutdownFinished;
            Dispatcher.BeginInvokeShutdown( System.Windows.Threading.DispatcherPriority.Normal );
        }

        private void Dispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            try {
                if ( thread != null )
                    thread.Join();
            }
            catch ( Exception ) {
                // ignore
            }
        }

        private void TBNoise_TextChanged(object sender, TextChangedEventArgs e)
        {
            float n;
            if ( float.TryParse( TBNoise.Text, out n ) ) {
                // Noise is clamped to 0..100 percent; only a clamped value rewrites the text, so
                // typing is not disturbed, and the rewrite raises TextChanged again with that value.
                float v = Math.Min (100, Math.Max(0, n) );
                MeasureGroup.SetNoise( v );
                if ( v != n )
                    TBNoise.Text = v.ToString( "N2" );
            }
        }
    }
}
