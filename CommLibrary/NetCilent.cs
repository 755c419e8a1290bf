/*
 * Keeps the one TCP link to the device in a shared instance, where a null client means not
 * connected. connect keeps the second Int32 of the device's greeting as devVer. A background
 * thread then reads each message, requests the next segment through CMDSender and forwards the
 * message to the FirmwareUpdateWindow receiver. send writes raw frames under a lock.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// the TCP link to the device
    /// </summary>
    public class NetCilent
    {
        public static NetCilent netCilent = new NetCilent();

        // the device's hardware version, from its greeting
        public int devVer = 0;
        private TcpClient client = null;

        public bool connect(string ip, int port)
        {
            TcpClient tcp = new TcpClient();
            BinaryReader reader;
            try
            {
                tcp.Connect(ip, port);
                reader = new BinaryReader(tcp.GetStream());
                // client is set only after the greeting arrives; any failure closes the socket and
                // clears client, even when client held an earlier link.
                devVer = readMessage(reader).preWpl;
            }
            catch (Exception)
            {
                tcp.Close();
                client = null;
                return false;
            }
            client = tcp;
            Thread thread = new Thread(() => receive(tcp, reader));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        public bool isConnected()
        {
            return client != null;
        }

        public void send(byte[] data)
        {
            // Reading client once keeps the check and the write on one link even if receive clears
            // it meanwhile; with no link the frame is dropped.
            TcpClient tcp = client;
            if (tcp == null)
            {
                return;
            }
            lock (this)
            {
                tcp.GetStream().Write(data, 0, data.Length);
            }
        }

        private static COPYDATASTRUCT readMessage(BinaryReader reader)
        {
            return new COPYDATASTRUCT { preWph = reader.ReadInt32(), preWpl = reader.ReadInt32() };
        }

        /// <summary>
        /// answers the device's requests for segments, then hands each message to the firmware window
        /// </summary>
        private void receive(TcpClient tcp, BinaryReader reader)
        {
            try
            {
                while (true)
                {
                    COPYDATASTRUCT msg = readMessage(reader);
                    // Example: a 0x301 carrying 1 makes it send segment 2, while 0x300 and 0x303
                    // start over at segment 0.
                    if (msg.preWph == 0x300 || msg.preWph == 0x303)
                    {
                        CMDSender.sendCMD_Segment(0);
                    }
                    else if (msg.preWph == 0x301)
                    {
                        CMDSender.sendCMD_Segment(msg.preWpl + 1);
                    }
                    IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(msg));
                    Marshal.StructureToPtr(msg, lParam, false);
                    MessageReceiver.SendMessage("FirmwareUpdateWindow", "FirmwareUpdateWindow", XCoreData.WM_USER + 2, lParam);
                    // The memory is freed once SendMessage returns, so a handler must read the
                    // struct before it returns.
                    Marshal.FreeHGlobal(lParam);
                }
            }
            catch (IOException)
            {
                // the connection is closed
            }
            // EndOfStreamException is an IOException, so a peer that closes ends the loop here;
            // client is cleared only if no newer link has replaced it.
            tcp.Close();
            if (client == tcp)
            {
                client = null;
            }
        }
    }
}
