using System;
using System.IO;
using Xunit;

// the tests share XCoreData.coreData, NetCilent.netCilent and the lib folder
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommLibrary.Tests
{
    /// <summary>
    /// writes firmware files where the program looks for them: lib\<version>\ beside it
    /// </summary>
    static class Firmware
    {
        public static string Lib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib");

        public static byte[] write(string version, int slot, int length)
        {
            byte[] bytes = new byte[length];
            new Random(slot * 1000 + length).NextBytes(bytes);
            Directory.CreateDirectory(Path.Combine(Lib, version));
            File.WriteAllBytes(Path.Combine(Lib, version, FinalConst.FIRMWARE_Files[slot]), bytes);
            return bytes;
        }
    }
}
