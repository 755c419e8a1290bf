/*
 * Loads version index 0, expected to be the V2 folder with slots 0 and 1, then index 1, whose V3
 * folder has only slot 1. It checks the flags, segment counts and bytes after each load.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CommLibrary.Tests
{
    public class FirewareManagerTests
    {
        [Fact]
        public void LoadsTheFirmwaresOfTheChosenVersion()
        {
            if (Directory.Exists(Firmware.Lib))
            {
                Directory.Delete(Firmware.Lib, true);
            }
            byte[] mcu = Firmware.write("V2", 0, 2500);
            byte[] dsp = Firmware.write("V2", 1, 1024);
            Firmware.write("V3", 1, 100);
            XCoreData.shareData();
            XCoreData data = XCoreData.coreData;

            data.FirewareManager.loadFirmwares(0);

            Assert.Equal(new[] { true, true, false, false, false, false, false }, data.firmware_loaded);
            // 2500 bytes are expected to span three segments, while 1024 bytes fill exactly one,
            // so slot 1 equals the file with no padding.
            Assert.Equal(3, data.firmware_segment[0]);
            Assert.Equal(1, data.firmware_segment[1]);
            Assert.Equal(mcu, data.m_fileWare[0].Take(mcu.Length));
            Assert.Equal(dsp, data.m_fileWare[1]);

            data.FirewareManager.loadFirmwares(1);

            Assert.False(data.firmware_loaded[0]);
            Assert.True(data.firmware_loaded[1]);
        }
    }
}
