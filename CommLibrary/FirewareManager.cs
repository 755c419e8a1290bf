/*
 * Fills the shared XCoreData slots with one version's firmware. Each name in
 * FinalConst.FIRMWARE_Files is read from lib\<version name>\ beside the program, and its byte
 * count decides the slot's loaded flag, its segment count and its container. XCoreData.shareData
 * must have run first, because coreData starts as null.
 */
using System;
using System.IO;

namespace CommLibrary
{
    public class FirewareManager
    {
        /// <summary>
        /// loads every slot from lib\<version>\ beside the program; a missing file leaves its slot not loaded
        /// </summary>
        public void loadFirmwares(int index)
        {
            XCoreData data = XCoreData.coreData;
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", FinalConst.VersionsDisplayNames[index]);
            for (int flag = 0; flag < FinalConst.FIRMWARE_Files.Length; flag++)
            {
                string filepath = Path.Combine(folder, FinalConst.FIRMWARE_Files[flag]);
                int length = (int)IOBinaryOperation.FileLength(filepath);
                // A slot whose length is 0 only loses its flag; its segment count and bytes keep
                // whatever an earlier load left there.
                data.firmware_loaded[flag] = length > 0;
                if (length > 0)
                {
                    data.firmware_segment[flag] = IOBinaryOperation.CalcDataSegments_fromFileLen(length);
                    data.initFirmwareData(length, flag);
                    Array.Copy(IOBinaryOperation.ReadBinaryFile(filepath, length), data.m_fileWare[flag], length);
                }
            }
        }
    }
}
