/*
 * Runs the update over a loopback socket. Each test gets a new Device on a free port, and a
 * MessageReceiver handler turns every message NetCilent forwards into a pair { preWph, preWpl } on
 * a queue, which expect takes in order. Commands go out through CMDSender while NetCilent answers
 * segment requests on its own, so the expected pairs trace the whole exchange. xUnit builds a new
 * instance per test, but NetCilent.netCilent and XCoreData.coreData are static and carry over
 * between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using DeviceStub;
using Xunit;

namespace CommLibrary.Tests
{
    /// <summary>
    /// the update through NetCilent, CMDSender and MessageReceiver, against the device stand-in
    /// </summary>
    public class DeviceLinkTests
    {
        /// <summary>
        /// Port 0 lets the Device take a free port, which it exposes as Port.
        /// </summary>
        private Device device = new Device(0, 2);
        private BlockingCollection<int[]> messages = new BlockingCollection<int[]>();
        private MessageReceiver receiver = new MessageReceiver("FirmwareUpdateWindow", "FirmwareUpdateWindow");

        public DeviceLinkTests()
        {
            XCoreData.shareData();
            receiver.WndProc += (sender, e) =>
            {
                Assert.Equal(XCoreData.WM_USER + 2, e.Message);
                // The struct is decoded inside the handler, since NetCilent frees the memory once
                // SendMessage returns.
                COPYDATASTRUCT msg = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));
                messages.Add(new[] { msg.preWph, msg.preWpl });
            };
        }

        private void expect(params int[] message)
        {
            int[] received;
            // The five-second wait turns a missing answer into a failure, not a hang.
            Assert.True(messages.TryTake(out received, 5000), "no message from the device");
            Assert.Equal(message, received);
        }

        private void connect()
        {
            Assert.True(NetCilent.netCilent.connect("127.0.0.1", device.Port));
            Assert.True(XCoreData.isConnected);
        }

        [Fact]
        public void McuUpdateSendsTheSlotOfTheDevice()
        {
            byte[] mcu = Firmware.write("V2", 0, 3 * FinalConst.SEGMENT_SIZE);
            byte[] mcu2 = Firmware.write("V2", 2, 2 * FinalConst.SEGMENT_SIZE);
            byte[] rvc = Firmware.write("V2", 6, FinalConst.SEGMENT_SIZE);
            XCoreData.coreData.FirewareManager.loadFirmwares(0);
            connect();
            // The Device was built with version 2, which its greeting carries.
            Assert.Equal(2, NetCilent.netCilent.devVer);

            CMDSender.sendCMD_MCU_GotoRest(1, 1);
            CMDSender.sendCMD_MCU_EnterReady(1, 1, 3);
            // Three segments: 0x300 gives the count, each 0x301 makes NetCilent send the next
            // segment, and 0x302 ends the update. The image matches the file exactly because the
            // file fills whole segments.
            expect(0x300, 3);
            expect(0x301, 0);
            expect(0x301, 1);
            expect(0x301, 2);
            expect(0x302, 0);
            Assert.Equal(mcu, device.Images.Last());

            // Device_ID devid1763 is expected to select slot 2, and APPID_RVC1000 slot 6.
            CMDSender.sendCMD_MCU_EnterReady(1, XCoreData.coreData.devid1763, 2);
            expect(0x300, 2);
            expect(0x301, 0);
            expect(0x301, 1);
            expect(0x302, 0);
            Assert.Equal(mcu2, device.Images.Last());

            CMDSender.sendCMD_MCU_EnterReady(FinalConst.APPID_RVC1000, 1, 1);
            expect(0x300, 1);
            expect(0x301, 0);
            expect(0x302, 0);
            Assert.Equal(rvc, device.Images.Last());
        }

        [Fact]
        public void DspUpdateSendsSlotOne()
        {
            byte[] dsp = Firmware.write("V2", 1, 2 * FinalConst.SEGMENT_SIZE);
            XCoreData.coreData.FirewareManager.loadFirmwares(0);
            connect();

            // The DSP command carries the segment count minus one, here 1, so the expected answer
            // is 0x303 with 2, ending with 0x305.
            CMDSender.sendCMD_DSP_GotoRest(1, 1, XCoreData.coreData.firmware_segment[1] - 1);
            expect(0x303, 2);
            expect(0x301, 0);
            expect(0x301, 1);
            expect(0x305, 0);
            Assert.Equal(dsp, device.Images.Last());
        }

        [Fact]
        public void ImportsTheMemory()
        {
            connect();
            // 99627 is the only length the Device accepts with 0x310.
            XCoreData.coreData.m_meoryRead = Enumerable.Range(0, 99627).Select(i => (byte)i).ToArray();

            CMDSender.sendCMD_ImportMemory(0);
            expect(0x310, 0);
            Assert.Equal(XCoreData.coreData.m_meoryRead, device.Memory);
        }

        [Fact]
        public void ConnectingWhereNothingListensFails()
        {
            // Starting and then stopping a listener yields a port that nothing listens on.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();

            Assert.False(NetCilent.netCilent.connect("127.0.0.1", port));
            Assert.False(NetCilent.netCilent.isConnected());
            Assert.False(MessageReceiver.SendMessage("FirmwareUpdateWindow", "none", XCoreData.WM_USER + 2, IntPtr.Zero));
        }
    }
}
