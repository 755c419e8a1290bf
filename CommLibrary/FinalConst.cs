using System.Linq;

namespace CommLibrary
{
    /// <summary>
    /// constants shared by the firmware utility and the device link
    /// </summary>
    public static class FinalConst
    {
        public const ushort APPID_MANTIX = 1;
        public const ushort APPID_RPM = 2;
        public const ushort APPID_RIO100 = 3;
        public const ushort APPID_RVA200 = 4;
        public const ushort APPID_RVC1000 = 5;

        // bytes of one firmware segment on the wire
        public const int SEGMENT_SIZE = 1024;

        // the seven firmware slots, in slot order
        public static readonly string[] STRFirmares = { "MCU", "DSP", "MCUII", "RPM200", "RIO100", "RVA200", "RVC1000" };
        public static readonly string[] FIRMWARE_Files = STRFirmares.Select(name => name + ".bin").ToArray();

        // the versions to choose from, also the folders lib\V2\ and lib\V3\
        public static readonly string[] VersionsDisplayNames = { "V2", "V3" };
    }
}
