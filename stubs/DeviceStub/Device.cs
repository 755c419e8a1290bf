// Stand-in for the DM24.8 device, not the device itself: it listens on 127.0.0.1 and answers the
// firmware utility's frames as the device's boot loader would, so that the utility and its tests
// run without the device. It keeps the firmware images and the memory written to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DeviceStub
{
    public class Device
    {
        public int Port;
        public List<byte[]> Images = new List<byte[]>();
        public byte[] Memory = null;
        private TcpListener listener;
        private int version;

        public static void Main(string[] args)
        {
            Device device = new Device(args.Length > 0 ? int.Parse(args[0]) : 5000, args.Length > 1 ? int.Parse(args[1]) : 2);
            Console.WriteLine("DM24.8 stand-in version {0} listening on 127.0.0.1:{1}", device.version, device.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// listens on the port of this machine, or on a free one for port 0
        /// </summary>
        public Device(int port, int version)
        {
            this.version = version;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(accept) { IsBackground = true }.Start();
        }

        private void accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        private void serve(TcpClient client)
        {
            BinaryReader reader = new BinaryReader(client.GetStream());
            BinaryWriter writer = new BinaryWriter(client.GetStream());
            int total = 0;
            int end = 0;
            MemoryStream image = null;
            answer(writer, 0, version);
            try
            {
                while (true)
                {
                    byte cmd = reader.ReadByte();
                    reader.ReadUInt16(); // App_ID
                    reader.ReadUInt16(); // Device_ID
                    int value = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    switch (cmd)
                    {
                        case 0xEE:
                            Console.WriteLine("reset");
                            break;
                        case 0xEF:
                        case 0xED:
                            // the ready loop repeats 0xEF until the update begins
                            if (cmd == 0xEF && image != null)
                            {
                                break;
                            }
                            total = cmd == 0xEF ? value : value + 1;
                            if (total <= 0)
                            {
                                answer(writer, 0x304, 0);
                                break;
                            }
                            image = new MemoryStream();
                            end = cmd == 0xEF ? 0x302 : 0x305;
                            answer(writer, cmd == 0xEF ? 0x300 : 0x303, total);
                            break;
                        case 0xF0:
                            image.Write(data, 0, data.Length);
                            answer(writer, 0x301, value);
                            if (value == total - 1)
                            {
                                byte[] written = image.ToArray();
                                Console.WriteLine("firmware of {0} bytes, checksum {1:X8}", written.Length, written.Sum(b => (long)b));
                                lock (Images)
                                {
                                    Images.Add(written);
                                }
                                image = null;
                                answer(writer, end, 0);
                            }
                            break;
                        case 0xF1:
                            Console.WriteLine("memory of {0} bytes", data.Length);
                            if (data.Length == 99627)
                            {
                                Memory = data;
                                answer(writer, 0x310, 0);
                            }
                            else
                            {
                                answer(writer, 0x304, 0);
                            }
                            break;
                    }
                }
            }
            catch (IOException)
            {
                // the utility closed the connection
            }
            client.Close();
        }

        private static void answer(BinaryWriter writer, int preWph, int preWpl)
        {
            writer.Write(preWph);
            writer.Write(preWpl);
        }
    }
}
