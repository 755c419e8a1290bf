using System;
using System.IO;

namespace CommLibrary
{
    /// <summary>
    /// the commands to the device, each framed [cmd][App_ID][Device_ID][value][data length][data]
    /// (little-endian) and sent through NetCilent
    /// </summary>
    public static class CMDSender
    {
        private static readonly byte[] NoData = new byte[0];

        // the slot whose segments sendCMD_Segment sends, chosen by the last EnterReady or DSP_GotoRest
        private static int firmwareSlot = 0;

        public static void sendCMD_MCU_GotoRest(ushort App_ID, ushort Device_ID)
        {
            send(0xEE, App_ID, Device_ID, 0, NoData);
        }

        /// <summary>
        /// announces dataLen segments of the slot of App_ID/Device_ID: Mantix 0, or 2 for devid1763;
        /// RPM 3, RIO100 4, RVA200 5, RVC1000 6 (App_ID + 1)
        /// </summary>
        public static void sendCMD_MCU_EnterReady(ushort App_ID, ushort Device_ID, int dataLen)
        {
            if (App_ID == FinalConst.APPID_MANTIX)
            {
                firmwareSlot = Device_ID == XCoreData.coreData.devid1763 ? 2 : 0;
            }
            else
            {
                firmwareSlot = App_ID + 1;
            }
            send(0xEF, App_ID, Device_ID, dataLen, NoData);
        }

        /// <summary>
        /// announces the DSP update, slot 1, of DataLength + 1 segments
        /// </summary>
        public static void sendCMD_DSP_GotoRest(int App_ID, int Device_ID, int DataLength)
        {
            firmwareSlot = 1;
            send(0xED, (ushort)App_ID, (ushort)Device_ID, DataLength, NoData);
        }

        /// <summary>
        /// sends segment index of the current slot; nothing past its last segment
        /// </summary>
        public static void sendCMD_Segment(int index)
        {
            XCoreData data = XCoreData.coreData;
            if (index >= data.firmware_segment[firmwareSlot])
            {
                return;
            }
            byte[] segment = new byte[FinalConst.SEGMENT_SIZE];
            Array.Copy(data.m_fileWare[firmwareSlot], index * FinalConst.SEGMENT_SIZE, segment, 0, FinalConst.SEGMENT_SIZE);
            send(0xF0, data.APP_ID, data.Device_ID, index, segment);
        }

        public static void sendCMD_ImportMemory(int index)
        {
            XCoreData data = XCoreData.coreData;
            send(0xF1, data.APP_ID, data.Device_ID, index, data.m_meoryRead);
        }

        private static void send(byte cmd, ushort App_ID, ushort Device_ID, int value, byte[] data)
        {
            MemoryStream frame = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(frame);
            writer.Write(cmd);
            writer.Write(App_ID);
            writer.Write(Device_ID);
            writer.Write(value);
            writer.Write(data.Length);
            writer.Write(data);
            NetCilent.netCilent.send(frame.ToArray());
        }
    }
}
