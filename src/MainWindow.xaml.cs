using CommLibrary;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LIVE204
{
    /// <summary>
    /// connects to the device and opens the firmware utility
    /// </summary>
    public partial class MainWindow : Window
    {
        // the device's hardware version: 1 until connected, so that no firmware version is selected
        public int Dev_Ver = 1;
        // the firmware the update begins with
        public int generateType = 0;
        public UPDATE_STATUS[] upadteStatusRecord = new UPDATE_STATUS[7];
        private FirmwareProcess firmwareProcess = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void connectBtn_Click(object sender, RoutedEventArgs e)
        {
            string[] address = addressBox.Text.Split(':');
            int port = 0;
            if (address.Length == 2 && Int32.TryParse(address[1], out port) && NetCilent.netCilent.connect(address[0], port))
            {
                Dev_Ver = NetCilent.netCilent.devVer;
                Title = "LIVE204 - connected, device version " + Dev_Ver;
            }
            else
            {
                MessageBox.Show("Cannot connect to " + addressBox.Text, "LIVE204", MessageBoxButton.OK);
            }
        }

        private void firmwareBtn_Click(object sender, RoutedEventArgs e)
        {
            if (firmwareProcess == null)
            {
                firmwareProcess = new FirmwareProcess(this);
                firmwareProcess.MW = this;
                firmwareProcess.Owner = this;
            }
            else
            {
                firmwareProcess.Start();
            }
            firmwareProcess.ShowDialog();
        }

        /// <summary>
        /// reads the versions of the firmwares from lib\<version>\version.ini, lines NAME=version
        /// </summary>
        public void readIniFile(int index)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", FinalConst.VersionsDisplayNames[index], "version.ini");
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            for (int i = 0; i < FinalConst.STRFirmares.Length; i++)
            {
                string key = FinalConst.STRFirmares[i] + "=";
                string line = lines.FirstOrDefault(l => l.StartsWith(key));
                XCoreData.coreData.m_fileWareVer[i] = line == null ? "" : line.Substring(key.Length).Trim();
            }
        }

        public void resetProgram()
        {
            XCoreData.coreData.resetUpdateFalg();
        }

        public void checkWithBegin()
        {
            firmwareProcess.addLog(firmwareProcess.gNumFiles());
        }

        public void begin_programTotal(int type)
        {
            XCoreData.coreData.backDevice_ID = XCoreData.coreData.Device_ID;
            begin_programTotal_t(type);
        }

        /// <summary>
        /// resets the device and announces the firmware; the device's messages do the rest
        /// </summary>
        public void begin_programTotal_t(int index)
        {
            firmwareProcess.readyfirewareLog(index);
            CMDSender.sendCMD_MCU_GotoRest(XCoreData.coreData.APP_ID, XCoreData.coreData.Device_ID);
            firmwareProcess.sendLoop_MCU_EnterReady();
        }

        /// <summary>
        /// called from a pool thread: marks the slot updated and turns its LED green (slot 4 has none)
        /// </summary>
        public void reflesh_Sucess_End_SETTING(int index)
        {
            upadteStatusRecord[index] = UPDATE_STATUS.UPDATE_SUCCESS;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Border led = firmwareProcess.FindName("conLed" + index) as Border;
                if (led != null)
                {
                    firmwareProcess.updateLed(true, led);
                }
            }));
        }
    }
}
