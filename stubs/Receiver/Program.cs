// Stand-in for the server that receives BeAPart's snapshots, which is not part of this project.
// It listens on 127.0.0.1, takes one connection at a time, reads the snapshots that
// MainWindow.Serialize writes and prints one line per snapshot.

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace BeAPart.Receiver
{
    class Program
    {
        /// <summary>
        /// The first argument is the port, 8000 by default, as in the program's host box.
        /// </summary>
        static void Main( string[] args )
        {
            int port = args.Length > 0 ? int.Parse( args[0] ) : 8000;
            var listener = new TcpListener( IPAddress.Loopback, port );
            listener.Start();
            Console.WriteLine( "Listening on 127.0.0.1:{0}", port );

            while ( true ) {
                using ( TcpClient client = listener.AcceptTcpClient() )
                using ( var reader = new BinaryReader( client.GetStream() ) ) {
                    Console.WriteLine( "Connected: {0}", client.Client.RemoteEndPoint );
                    try {
                        while ( true )
                            Console.WriteLine( Read( reader ) );
                    }
                    catch ( IOException ) {
                        // The client closed the connection, at the end of a snapshot or within one.
                    }
                    Console.WriteLine( "Disconnected" );
                }
            }
        }

        /// <summary>
        /// Reads one snapshot: eid, event count, measure count, Unix time in milliseconds, one int
        /// per event, then a name and an int per measure.
        /// </summary>
        static string Read( BinaryReader reader )
        {
            string eid = reader.ReadString();
            int events = reader.ReadInt32();
            int measures = reader.ReadInt32();
            DateTime time = DateTimeOffset.FromUnixTimeMilliseconds( reader.ReadInt64() ).UtcDateTime;

            var line = new StringBuilder();
            line.AppendFormat( "{0} {1:yyyy-MM-dd HH:mm:ss.fff} UTC events:", eid, time );
            for ( int i = 0; i < events; i++ )
                line.Append( ' ' ).Append( reader.ReadInt32() );
            line.Append( " measures:" );
            for ( int i = 0; i < measures; i++ )
                line.AppendFormat( " {0}={1}", reader.ReadString(), reader.ReadInt32() );
            return line.ToString();
        }
    }
}
