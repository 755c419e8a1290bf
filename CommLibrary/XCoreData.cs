/*
 * Keeps one shared instance, created by the first call to shareData, holding the command ids and
 * seven parallel slot arrays indexed by slot number. FirewareManager fills firmware_loaded,
 * firmware_segment and m_fileWare together for each slot. isConnected asks the shared NetCilent,
 * not this object.
 */
namespace CommLibrary
{
    /// <summary>
    /// the data the firmware utility shares: the ids the commands carry and the seven firmware slots
    /// </summary>
    public class XCoreData
    {
        public const int WM_USER = 0x0400;

        public static XCoreData coreData = null;

        public ushort APP_ID = FinalConst.APPID_MANTIX;
        public ushort Device_ID = 1;
        public ushort backDevice_ID = 1;
        public ushort devid1763 = 2;

        /// <summary>
        /// There are seven slots, so FinalConst.FIRMWARE_Files may name at most seven files, or
        /// loading indexes past these arrays.
        /// </summary>
        public int[] firmware_segment = new int[7];
        public bool[] firmware_loaded = new bool[7];
        public byte[][] m_fileWare = new byte[7][];
        public string[] m_fileWareVer = new string[7];
        public int[] m_updateFlag = new int[7];
        public byte[] m_meoryRead = new byte[0];

        public FirewareManager FirewareManager = new FirewareManager();

        public static void shareData()
        {
            if (coreData == null)
            {
                coreData = new XCoreData();
            }
        }

        public static bool isConnected
        {
            get { return NetCilent.netCilent.isConnected(); }
        }

        /// <summary>
        /// True when Device_ID equals devid1763, which starts at 2.
        /// </summary>
        public bool isMCU1763()
        {
            return Device_ID == devid1763;
        }

        public void clearMemoryRead()
        {
            m_meoryRead = new byte[0];
        }

        /// <summary>
        /// sizes the container of the slot to the whole segments of length
        /// </summary>
        public void initFirmwareData(int length, int flag)
        {
            // For 2500 bytes, which the tests expect to span three segments, the container holds 3
            // × SEGMENT_SIZE zero bytes, and the copy fills only the first 2500.
            m_fileWare[flag] = new byte[IOBinaryOperation.CalcDataSegments_fromFileLen(length) * FinalConst.SEGMENT_SIZE];
        }

        public void resetUpdateFalg()
        {
            for (int i = 0; i < m_updateFlag.Length; i++)
            {
                m_updateFlag[i] = 0;
            }
        }
    }
}
