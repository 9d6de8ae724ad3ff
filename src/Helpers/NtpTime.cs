namespace Game.Helpers
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// Queries an NTP server for the time in seconds since 1900. On any failure it returns false
    /// with the local clock.
    /// </summary>
    public class NtpTime
    {
        public static Tuple<bool, double> GetNtpTime(string ntpServer, int port)
        {
            try
            {
                // Connecting to the server blocks on DNS and on a receive of up to one second,
                // so this should not run on the main thread.
                const int timeout = 1000;

                // NTP uses UDP
                var ntpData = new byte[48];

                // Setting the Leap Indicator, Version Number and Mode values
                ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

                var addresses = Dns.GetHostEntry(ntpServer).AddressList;
                // The UDP port number assigned to NTP is 123
                var ipEndPoint = new IPEndPoint(addresses[0], port);

                // IPv4 only, so an IPv6 first address throws and falls back to local time.
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            
                socket.Connect(ipEndPoint);

                // Stops code hang if NTP is blocked
                socket.ReceiveTimeout = timeout;
                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                // Offset to get to the "Transmit Timestamp" field (time at which the reply 
                // departed the server for the client, in 64-bit timestamp format."
                const byte serverReplyTime = 40;

                // Get the seconds part, read as big-endian
                ulong integerPart = (ulong)ntpData[serverReplyTime] << 24 | (ulong)ntpData[serverReplyTime + 1] << 16 |
                                    (ulong)ntpData[serverReplyTime + 2] << 8 | ntpData[serverReplyTime + 3];

                // Get the seconds fraction, read as big-endian
                ulong fractionPart = (ulong)ntpData[serverReplyTime + 4] << 24 | (ulong)ntpData[serverReplyTime + 5] << 16 |
                                     (ulong)ntpData[serverReplyTime + 6] << 8 | ntpData[serverReplyTime + 7];
            
                // The fraction is in units of 2^-32 seconds, so a fraction of 0x80000000 adds 500
                // ms. The multiplication by 1000 stays within ulong range.
                var milliseconds = (integerPart * 1000) + ((fractionPart * 1000) / 0x100000000L);

                return new Tuple<bool, double>(true, milliseconds/1000.0);
            }
            catch (Exception)
            {
                return new Tuple<bool, double>(false, LocalTime());
            }
        }
        
        public static double LocalTime()
        {
            // Uses the same 1900 UTC epoch as the NTP value, so both results can be compared.
            return (DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
