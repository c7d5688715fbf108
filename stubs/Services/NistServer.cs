// Stand-in for NIST's daytime server (time.nist.gov:13): a TCP listener on 127.0.0.1 that answers each connection with
// the current UTC time in NIST's daytime format ("\nJJJJJ YR-MO-DA HH:MM:SS TT L H msADV UTC(NIST) *\n") and closes it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class NistDaytimeServer
{
    private const int PORT = 13;

    private static TcpListener listener;

    // Listens once per process; later calls (one per boot) find it listening.
    public static void Start()
    {
        if (listener != null)
        {
            return;
        }
        try
        {
            listener = new TcpListener(IPAddress.Loopback, PORT);
            listener.Start();
        }
        catch (SocketException e)
        {
            listener = null;
            Console.WriteLine("[nist] cannot listen on 127.0.0.1:" + PORT + ": " + e.Message);
            return;
        }
        Thread thread = new Thread(Serve) { IsBackground = true, Name = "NIST daytime" };
        thread.Start(listener);
    }

    private static void Serve(object state)
    {
        TcpListener server = (TcpListener)state;
        while (true)
        {
            try
            {
                using (TcpClient client = server.AcceptTcpClient())
                {
                    byte[] answer = Encoding.ASCII.GetBytes(Daytime(DateTime.UtcNow));
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            }
            catch (SocketException)
            {
            }
            catch (System.IO.IOException)
            {
            }
        }
    }

    // e.g. "\n61019 26-12-10 13:04:21 00 0 0   0.0 UTC(NIST) *\n"
    private static string Daytime(DateTime utc)
    {
        int mjd = (int)(utc.Date - new DateTime(1858, 11, 17)).TotalDays;
        return "\n" + mjd.ToString("D5") + " " + utc.ToString("yy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
            + " 00 0 0   0.0 UTC(NIST) *\n"; // GUITimer reads only the date and time, so TT (daylight saving) stays 00
    }
}
