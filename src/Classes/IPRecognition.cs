/*
 * Announces this station over UDP and listens for a server address. StartIPRecognition needs a
 * non-empty address that differs from the configured server. It sets the broadcast address from
 * the local IP and always starts a background thread that sends the press name every five seconds.
 * Unless the address is this PC or "localhost", it also starts a thread repeating that address and
 * a receiver that stores a newly announced server address in the config. The senders share
 * SendMessage, which is synchronized and waits on the static messageSent flag set by its callback.
 * The receiver waits likewise on messageReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using SelvaTro.Classes;

namespace SelvaTro.Classes
{
    class IPRecognition
    {
        /// <summary>
        /// Messages go out on the first port, and replies are listened for on the second.
        /// </summary>
        private static readonly int localPort_snd = 60020;
        private static readonly int localPort_rcv = 60021;

        /// <summary>
        /// Starts as the all-hosts broadcast address; when the local IP has four parts it becomes
        /// a.b.c.255 for local IP a.b.c.d.
        /// </summary>
        static string strBroadcastingAdr = "255.255.255.255";

        /// <summary>
        /// Set by the async callbacks and polled every 100 ms by the waiting loops, which shows
        /// when a send or receive has finished.
        /// </summary>
        static bool messageSent = false;
        static bool messageReceived = false;

        public static void StartIPRecognition(string setIP)
        {
            if (setIP.Trim() != "" && setIP != ConfigFile.ServerIPAddress)
            {
                string[] _localIP = ConfigFile.LocalPC_IP.Split('.');
                if (_localIP.Length == 4)
                {
                    _localIP[3] = "255";
                    strBroadcastingAdr = string.Join(".", _localIP);
                }
                Thread trd_press = new Thread(BroadCastingSend_Press_asyc);
                trd_press.IsBackground = true;
                trd_press.Start();
                // The press-name sender is already running when this returns.
                if (setIP == ConfigFile.LocalPC_IP || setIP == "localhost") { return; }

                Thread trd_old = new Thread(BroadCastingSend_IP_asyc);
                trd_old.IsBackground = true;
                trd_old.Start(setIP);

                Thread trd_rcv = new Thread(BroadCastingReceive_asyc);
                trd_rcv.IsBackground = true;
                trd_rcv.Start();
            }
        }

        private void BroadCastingSend(string _localIP)
        {
            UdpClient socket = new UdpClient();
            socket.Connect(IPAddress.Broadcast, localPort_snd);
            byte[] msg = Encoding.ASCII.GetBytes(string.Format("ValneRioCient - Old#{0}# - New#{1}", "1.1.1.2", _localIP));
            
            while (true)
            {
                try
                {
                    socket.Send(msg, msg.Length);
                }
                catch { }
                Thread.Sleep(2000);
            }
        }
        private void BroadCastingReceive(string _localIP)
        {
            UdpClient socket = new UdpClient();
            socket.Connect(IPAddress.Parse(_localIP), localPort_rcv);

            IPEndPoint remote = new IPEndPoint(0, 0);
            while (true)
            {
                try
                {
                    var data = socket.Receive(ref remote);
                    bool result = Encoding.ASCII.GetString(data).StartsWith("ValneRioServer - ");
                }
                catch { }
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Carries the client and endpoint through BeginReceive to ReceiveCallback.
        /// </summary>
        private struct UdpState
        {
            public UdpClient u;
            public IPEndPoint e;
        }



        /// <summary>
        /// Sets messageSent even when EndSend throws, so the wait loop in SendMessage always ends.
        /// </summary>
        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                var socket = (UdpClient)ar.AsyncState;

                socket.EndSend(ar);
            }
            catch { }
            messageSent = true;
        }

        /// <summary>
        /// Synchronized lets only one thread at a time use the shared messageSent flag. Each
        /// message is broadcast first. A second copy goes straight to the configured server when
        /// that server is not local and its address does not start with the broadcast address
        /// trimmed by RemoveExtraEnd.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void SendMessage(string message)
        {
            UdpClient socket = new UdpClient();

            byte[] msg = Encoding.ASCII.GetBytes(message);

            messageSent = false;
            socket.BeginSend(msg, msg.Length, strBroadcastingAdr, localPort_snd, SendCallback, socket);

            while (!messageSent)
            {
                Thread.Sleep(100);
            }
            try
            {
                string _old = ConfigFile.ServerIPAddress;
                if (!ConfigFile.IsServerLocal && !_old.StartsWith(strBroadcastingAdr.RemoveExtraEnd(".255")))
                {
                    messageSent = false;
                    socket.BeginSend(msg, msg.Length, _old, localPort_snd, SendCallback, socket);
                    while (!messageSent)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch { }
            socket.Close();
        }

        /// <summary>
        /// Repeats "SelvaTro-" followed by the given address, pausing five seconds after each send.
        /// </summary>
        private static void BroadCastingSend_IP_asyc(object _oldIP)
        {
            string _old = _oldIP.ToString();
            string msg = string.Format("SelvaTro-{0}", _old);
            
            while (true)
            {
                SendMessage(msg);
                Thread.Sleep(5000);
            }
        }

        private static void BroadCastingSend_Press_asyc()
        {
            while (true)
            {
                SendMessage(string.Format("SelvaTroPress-{0}", ConfigFile.PressName));
                Thread.Sleep(5000);
            }
        }


        /// <summary>
        /// Accepts only text starting with "ValneRioServer-" and parses the rest as an IP address.
        /// The config is changed and saved only if parsing succeeds, the current server address
        /// passes ValidIP, and the new address differs. Errors are logged, and messageReceived is
        /// set in every case so ReceiveMessages returns.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                UdpClient u = ((UdpState)(ar.AsyncState)).u;
                IPEndPoint e = ((UdpState)(ar.AsyncState)).e;

                byte[] receiveBytes = u.EndReceive(ar, ref e);
                string receiveString = Encoding.ASCII.GetString(receiveBytes);
                const string data = "ValneRioServer-";
                if (receiveString.StartsWith(data))
                {
                    receiveString = receiveString.Remove(0, data.Length);
                    IPAddress iPAdress;
                    if (IPAddress.TryParse(receiveString, out iPAdress) && ExtendedMethods.ValidIP(ConfigFile.ServerIPAddress) && ConfigFile.ServerIPAddress != iPAdress.ToString())
                    {
                        LogFiles.SaveLogFile("izplotserver sends : " + receiveString + ", current " + ConfigFile.ServerIPAddress, 3);
                        ConfigFile.ServerIPAddress = iPAdress.ToString();
                        ConfigFile.SaveFile();
                    }
                }
            }
            catch(Exception ex)
            {
                LogFiles.SaveLogFile("iprecg: " + ex.Message, (int)LogfileType.Error);
            }
            messageReceived = true;
        }

        /// <summary>
        /// Handles exactly one datagram per call and blocks until the callback has run.
        /// </summary>
        private static void ReceiveMessages(UdpClient u, IPEndPoint e)
        {
            UdpState s = new UdpState();
            s.e = e;
            s.u = u;
            messageReceived = false;
            u.BeginReceive(ReceiveCallback, s);
            while (!messageReceived)
            {
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// The socket listens on every interface at the receive port. It is created outside the
        /// try, so a bind failure is not caught by this loop.
        /// </summary>
        private static void BroadCastingReceive_asyc()
        {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, localPort_rcv);

            UdpClient socket = new UdpClient(endPoint);
            while (true)
            {
                try
                {
                    ReceiveMessages(socket, endPoint);
                }
                catch { }
                Thread.Sleep(2000);
            }
        }
    }
}
