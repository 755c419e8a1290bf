/*
 * A WPF window that runs the device firmware update and shows its progress. Firmware images are
 * read from the lib folder into the shared XCoreData.coreData slots. Device replies arrive as
 * WM_USER+2 window messages whose COPYDATASTRUCT carries a code in preWph and a number in preWpl,
 * and WindowMsg_recevierWndProc turns them into progress-bar, label and log updates. To start an
 * MCU update, a one-second timer sends the enter-ready command again and again until the 0x300
 * reply stops it. For the Mantix application the steps are chained: the first MCU finishes, the
 * static ReverClock counts down, its over event starts MCU2, and MCU2's finish sends the DSP reset
 * command.
 */
using CommLibrary;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using LIVE204;
using System.Windows.Threading;
using System.Threading.Tasks;
namespace LIVE204
{
    /// <summary>
    /// FirmwareProcess.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareProcess : Window
    {
        /***************** inlint file  deveice info collection ********/
        public static CDeviceInfo devtest = new CDeviceInfo();
        /// <summary>
        /// Passed to the ReverClock constructor; that clock's countdown ticks are logged by
        /// clockCountDown and its end starts the MCU2 update.
        /// </summary>
        private const int DelayWaitTime = 16; // 16 
        /// <summary>
        /// Milliseconds awaited after a final success message before the update button and version
        /// box are enabled again.
        /// </summary>
        private const int DELAYS = 3000;
        /// <summary>
        /// Static, so every FirmwareProcess constructed adds its own handler to this one receiver;
        /// its WndProc event feeds WindowMsg_recevierWndProc.
        /// </summary>
        static private MessageReceiver m_MsgRecver = new MessageReceiver("FirmwareUpdateWindow", "FirmwareUpdateWindow");

        private Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();

        /// <summary>
        /// Used by loadMemory_fromLocal to pick a .Memy memory file.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();

        /// <summary>
        /// Read by Window_Loaded, Start and VerCombobox_SelectionChanged, so the caller must set it
        /// before the window loads; it is separate from the mainWindow property set by the second
        /// constructor.
        /// </summary>
        public MainWindow MW = null;

        //the var for recevier bugger
        double ResetElaps = 1000;
        /// <summary>
        /// Static like the receiver, so each constructor subscribes again to the same countdown and
        /// over events.
        /// </summary>
        private static ReverClock rclock = new ReverClock(DelayWaitTime);
        private System.Timers.Timer mcuLoopTimer = null;
        public static bool isResetFactory = false;

        /// <summary>
        /// the  var for flag  matrix has updated mcu1 and 
        /// we want to diversity two situation to deal with (matrxi,matrixII)
        /// so we use this falg 
        /// </summary>
        /// 
        public bool ismcu2isready = false;

        /// <summary>
        /// initial tiemer to do relate operation
        /// </summary>
        private void initialTimer()
        {
            // Setting Enabled to true starts the timer, and the Stop at the end leaves it created
            // but idle; it only runs after sendcmd_MCU1763 calls Start.
            mcuLoopTimer = new System.Timers.Timer(ResetElaps);
            mcuLoopTimer.AutoReset = true;
            mcuLoopTimer.Enabled = true;
            mcuLoopTimer.Elapsed += new System.Timers.ElapsedEventHandler(acktimer_ElapsedHandle);
            mcuLoopTimer.Stop();
        }

        public void stopTimer()
        {
            mcuLoopTimer.Stop();
        }

        /// <summary>
        /// Raised on a thread-pool thread every ResetElaps milliseconds while the timer runs
        /// (AutoReset), so the enter-ready command repeats until a 0x300 reply or stopTimer stops
        /// it.
        /// </summary>
        private void acktimer_ElapsedHandle(object sender, ElapsedEventArgs e)
        {
            // handle send the cmd ack here 
            sendLoop_MCU_EnterReady();
            System.Diagnostics.Debug.WriteLine("ack timer  is handing to send mcu_enter ready 0xEF...........");
        }



        /// <summary>
        /// Green when sts is true, otherwise the default LED look, on the given Border.
        /// </summary>
        public void updateLed(bool sts, Border rec)
        {
            if (sts)
            {
                XCover.setLedStatus(XCover.LED_Status.led_green, rec);
            }
            else
            {
                XCover.setLedStatus(XCover.LED_Status.led_default, rec);
            }
        }

        /// <summary>
        /// Fills the bar to 100% on the UI thread first, then runs the reboot countdown on a
        /// background task.
        /// </summary>
        public async void waitTimeLog(int time, int tindex)
        {
            await this.Dispatcher.InvokeAsync(() =>
            {
                update100Precent();
            });
            await waitTimeLogTask(time, tindex);
        }

        private Task waitTimeLogTask(int time, int tindex)
        {
           // Runs off the UI thread so the one-second sleeps do not freeze the window; each text
           // change goes back through the Dispatcher.
           return Task.Run(() =>
            {
                for (int i = 0; i < time; i++)
                {
                    Thread.Sleep(1000);
                    // The for variable is shared by all iterations, so the copy gives each queued
                    // lambda its own second value. With time 3 the label reads 3, 2 and 1 seconds,
                    // one each second, and then the plain wait text.
                    int second = i;
                    this.Dispatcher.InvokeAsync(() =>
                    {
                        string str = "";
                        for (int j = 0; j < second % 3; j++)
                        {
                            str += ".";
                        }
                        lbprecent.Text = "The Device is Rebooting.Please wait " + (time - second) + " seconds";
                    });
                }

                this.Dispatcher.InvokeAsync(() =>
                {
                    lbprecent.Text = "The Device is Rebooting.Please wait...";
                });
                // Runs on the background thread once the countdown ends, and only then is
                // ismcu2isready set.
                mainWindow.reflesh_Sucess_End_SETTING(tindex);
                ismcu2isready = true;
            });
        }

        public void addLog(string str)
        {
            // BeginInvoke makes this callable from any thread. The newline is added before the
            // text, so each entry starts on its own line.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                logbox.AppendText(Environment.NewLine);
                logbox.AppendText(str);
                logbox.ScrollToEnd();
            }));
        }


        /// <summary>
        /// ready 
        /// </summary>
        public void readyfirewareLog(int index)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                pbar.Value = 0;
                // The bar's maximum is the segment count of the slot being sent. Index 0 and 1 are
                // logged as MCU1 and MCU2; index 2 and up as DSP index-1, so index 2 logs DSP1.
                pbar.Maximum = XCoreData.coreData.firmware_segment[index];
                if (index<2)
                {
                    addLog(string.Format("Begin update MCU{0} firmware, wait....", index + 1));
                }
                else
                {
                    addLog(string.Format("Begin update DSP{0} firmware, wait....", index - 1));
                }
            });
        }



        public FirmwareProcess()
        {
            // Both constructors do the same wiring; only this one leaves mainWindow null, and
            // updateBtn_Click, Button_Click and waitTimeLogTask dereference it.
            InitializeComponent();  //
            //load file data here 
            XCoreData.shareData();
            m_MsgRecver.WndProc += WindowMsg_recevierWndProc;
            rclock.countDownEvent += new ReverClock.clockCountDown(clockCountDown);
            rclock.clockOverEvent += new ReverClock.clockOver(clockOverProces);
            initialTimer();
        }
        public FirmwareProcess(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            InitializeComponent();  //
            //load file data here 
            XCoreData.shareData();
            m_MsgRecver.WndProc += WindowMsg_recevierWndProc;
            rclock.countDownEvent += new ReverClock.clockCountDown(clockCountDown);
            rclock.clockOverEvent += new ReverClock.clockOver(clockOverProces);
            initialTimer();
        }



        /// <summary>
        /// Backing field for mainWindow; the update button and the reboot countdown call into it.
        /// </summary>
        MainWindow _mainWindow;

        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }

        /// <summary>
        /// async void so the success branches can await the DELAYS pause without blocking message
        /// handling; the controls come back later while other messages are still handled.
        /// </summary>
        private async void WindowMsg_recevierWndProc(object sender, MessageEventArgs e)
        {
            if (e.Message == XCoreData.WM_USER + 2) // Device backupdata command
            {
                // lParam points to the sender's COPYDATASTRUCT: preWph selects the event and
                // preWpl carries its count.
                COPYDATASTRUCT devInfo = (COPYDATASTRUCT)Marshal.PtrToStructure(e.lParam, typeof(COPYDATASTRUCT));

                switch (devInfo.preWph)
                {
                    // Device accepted enter-ready: the resend timer stops and preWpl becomes the
                    // total segment count for the bar.
                    case 0x300:
                        int totalNum = devInfo.preWpl;
                        mcuLoopTimer.Stop();
                        pbar.Maximum = totalNum;
                        pbar.Value = 0;
                        lbprecent.Text = "0";
                        switch (XCoreData.coreData.APP_ID)
                        {
                            case FinalConst.APPID_MANTIX:
                                // For Mantix, isMCU1763 tells whether this run is the second MCU,
                                // which only changes the log text.
                                if (XCoreData.coreData.isMCU1763())
                                    addLog("begin update MCU2 firmware,wait...");
                                else
                                    addLog("begin update MCU firmware,wait...");
                                break;
                            case FinalConst.APPID_RPM:
                                addLog("begin update RPM200 firmware,wait...");
                                break;
                            case FinalConst.APPID_RVA200:
                                addLog("begin update RVA200 firmware,wait...");
                                break;
                            case FinalConst.APPID_RVC1000:
                                addLog("begin update RVC1000 firmware,wait...");
                                break;
                            case FinalConst.APPID_RIO100:
                                addLog("begin update RIO100 firmware,wait...");
                                break;
                        }
                        break;
                    case 0x303: // dsp updating fierware request
                        int dspTotalNum = devInfo.preWpl;

                        System.Diagnostics.Debug.WriteLine("recevie msg will set the proegess max is :{0}", dspTotalNum);
                        // The DSP bar maximum is one less than the reported count, so a last
                        // reported index of count-1 fills it.
                        pbar.Maximum = dspTotalNum - 1;
                        pbar.Value = 0;
                        lbprecent.Text = "0";

                        addLog("begin update DSP firmware,wait....");
                        break;
                    case 0x301:
                        // Progress tick: preWpl is the current segment index, shown on the bar and
                        // as a truncated percent against the bar maximum.
                        int count = devInfo.preWpl;
                        pbar.Value = count;
                        updatePrecent(count);
                        break;
                    case 0x302:
                        // Both controls stay disabled until a success branch below re-enables them
                        // after DELAYS; the Mantix branch does not, so after MCU steps they stay
                        // off until 0x305 arrives.
                        verCombobox.IsEnabled = false;
                        updateBtn.IsEnabled = false;
                        pbar.Value = 0;
                        switch (XCoreData.coreData.APP_ID)
                        {
                            case FinalConst.APPID_MANTIX:

                                // First MCU finish: this runs only when the current device is not
                                // the 1763 and flag 0 is still clear, and setting the flag keeps a
                                // repeated 0x302 from starting the clock twice.
                                if (!XCoreData.coreData.isMCU1763() && XCoreData.coreData.m_updateFlag[0] == 0)
                                {
                                    lbprecent.Text = "MCU firmware updating successfully....";
                                    addLog("MCU firmware updating successfully....");
                                    XCoreData.coreData.m_updateFlag[0] = 1;
                                    //mcu updating has done  and update dsp now 
                                    if (XCoreData.coreData.firmware_loaded[2])
                                    {
                                        // The update goes on only if slot 2 was loaded: the
                                        // clock's over event calls clockOverProces, which runs
                                        // sendcmd_MCU1763 on the UI thread.
                                        rclock.startClock();
                                        addLog("MCU2 update will continue after device rebooting,please wait...");
                                    }
                                    System.Diagnostics.Debug.WriteLine("matrix MCUI update finish....");
                                }
                                else if (XCoreData.coreData.m_updateFlag[0] == 1 && XCoreData.coreData.isMCU1763() && XCoreData.coreData.m_updateFlag[2] == 0)
                                {
                                    // Second MCU finish: flag 0 must already be set by the first
                                    // branch and flag 2 still clear, so each step is taken once
                                    // per run.
                                    System.Diagnostics.Debug.WriteLine("update  mcu1763 finish here.. updateflag is .{0}", XCoreData.coreData.m_updateFlag[2]);
                                    if (XCoreData.coreData.m_updateFlag[2] == 0)
                                    {
                                        XCoreData.coreData.m_updateFlag[2] = 1;//mcu II updae success 
                                        lbprecent.Text = "MCU2 firmware updating successfully....";
                                        addLog("MCU2 firmware updating successfully....");
                                        /// set MCU II is ready now , need to start to update dsp
                                        System.Diagnostics.Debug.WriteLine("at the finally the device id is  {0}", XCoreData.coreData.Device_ID);
                                        if (XCoreData.coreData.firmware_loaded[0])/// dsp firmware exists.
                                        {
                                            // Switches back from devid1763 to the saved device id
                                            // before the DSP command goes out.
                                            XCoreData.coreData.Device_ID = XCoreData.coreData.backDevice_ID;
                                            int App_ID = XCoreData.coreData.APP_ID;
                                            int Device_ID = XCoreData.coreData.Device_ID;
                                            // The DSP reset command gets the segment count of slot
                                            // 1 less one.
                                            int DataLength = XCoreData.coreData.firmware_segment[1] - 1; //is ok 
                                            CMDSender.sendCMD_DSP_GotoRest(App_ID, Device_ID, DataLength);

                                            lbprecent.Text = "";
                                            addLog("Begin update DSP firmware now...");
                                        }

                                    }

                                }
                                break;
                            case FinalConst.APPID_RPM:
                                lbprecent.Text = "RPM firmware updating successfully....";
                                addLog("RPM firmware updating successfully....");
                                // The controls come back DELAYS (3000 ms) later; the window
                                // keeps running meanwhile.
                                await Task.Delay(DELAYS);
                                updateBtn.IsEnabled = true;
                                verCombobox.IsEnabled = true;
                                break;
                            case FinalConst.APPID_RVA200:
                                lbprecent.Text = "RVA firmware updating successfully....";
                                addLog("RVA200 firmware updating successfully....");
                                await Task.Delay(DELAYS);
                                updateBtn.IsEnabled = true;
                                verCombobox.IsEnabled = true;
                                break;
                            case FinalConst.APPID_RVC1000:
                                lbprecent.Text = "RVC200 firmware updating successfully....";
                                addLog("RVC1000 firmware updating successfully....");
                                await Task.Delay(DELAYS);
                                updateBtn.IsEnabled = true;
                                verCombobox.IsEnabled = true;
                                break;
                            case FinalConst.APPID_RIO100:
                                lbprecent.Text = "RIO100 firmware updating successfully....";
                                addLog("RIO100 firmware updating successfully....");
                                await Task.Delay(DELAYS);
                                updateBtn.IsEnabled = true;
                                verCombobox.IsEnabled = true;
                                break;
                        }
                        break;
                    case 0x305:
                        pbar.Value = 0;
                        // update ui 
                        lbprecent.Text = "DSP firmware updating successfully....";
                        addLog("DSP firmware updating successfully....");
                        // Last step of the Mantix chain: the update flags are reset through
                        // resetUpdateFalg, then the controls come back after DELAYS.
                        XCoreData.coreData.resetUpdateFalg();
                        await Task.Delay(DELAYS);
                        updateBtn.IsEnabled = true;
                        verCombobox.IsEnabled = true;
                        break;
                    // Success and fail codes are received but change nothing here.
                    case 0x310://sucess
                        break;
                    case 0x304: /// fail

                        break;
                }
            }
            else if (e.Message == XCoreData.WM_USER + 5) // connect from disconnect actively
            {

            }
        }


        public void sendcmd_MCU1763()
        {
            // Without loaded slot 2 firmware nothing is sent and no timer starts.
            if (!XCoreData.coreData.firmware_loaded[2])
            {
                MessageBox.Show("Firmware MCUII is not exists or has been damaged.");
                return;
            }
            // Setting Device_ID to devid1763 makes sendLoop_MCU_EnterReady pick slot 2 on each
            // timer tick.
            XCoreData.coreData.Device_ID = XCoreData.coreData.devid1763;
            ushort App_ID = XCoreData.coreData.APP_ID;
            ushort Device_ID = XCoreData.coreData.devid1763;
            CMDSender.sendCMD_MCU_GotoRest(App_ID, Device_ID);
            // Starts the one-second enter-ready resend, which the device's 0x300 reply stops.
            mcuLoopTimer.Start();
            System.Diagnostics.Debug.WriteLine("send mcu1763 update now.............");
            addLog("Begin update MCU2 now...");
        }


        public void popupDialogForChoose()
        {

        }

        public void updatePrecent(int index, Label lb)
        {
            // Fixed 33 segments: index 0 gives 1/33 and shows 3%, index 32 shows 100%.
            int total_segment = 33;
            double percent = (index + 1) / (double)total_segment;
            int int_per = (int)(percent * 100);
            lb.Content = string.Format("{0}%", int_per);
        }
        public void update100Precent()
        {
            // Both the label and the bar are set to full.
            lbprecent.Text = "100%";
            pbar.Value = pbar.Maximum;
        }

        public void updatePrecent(int index)
        {
            // Percent of the current bar maximum, cut down to a whole number: maximum 200 and
            // index 199 give 99%.
            int total_segment = (int)pbar.Maximum;
            double percent = ((double)index) / total_segment;
            int int_per = (int)(percent * 100);

            lbprecent.Text = string.Format("{0}% ", int_per);
        }

        // update firmware button
        private void updateBtn_Click(object sender, RoutedEventArgs e)
        {
            //重新  升级状态记录
            mainWindow.upadteStatusRecord[0] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            // Every status record from 0 to 6 is set back to not begun before anything else is
            // checked, so the reset happens even when the click is refused.
            mainWindow.upadteStatusRecord[1] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            mainWindow.upadteStatusRecord[2] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            mainWindow.upadteStatusRecord[3] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            mainWindow.upadteStatusRecord[4] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            mainWindow.upadteStatusRecord[5] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            mainWindow.upadteStatusRecord[6] = UPDATE_STATUS.UPDATE_NO_BEGIN;
            //
            ismcu2isready = false;
            //
            if (verCombobox.SelectedIndex == -1)
            {
                // A SelectedIndex of -1 means no firmware version set is selected, so no images
                // were loaded through VerCombobox_SelectionChanged.
                MessageBox.Show("Please connect the device to get the Ver firstly");
                return;
            }
            // The connection is checked only after the user confirms the erase warning.
            if (MessageBox.Show("All internal user information will be erased with this firmware update.Are you sure you want to update your DM24.8 Firmware Utility firmware?", "Warning!", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (!XCoreData.isConnected)
                {
                    MessageBox.Show("Please connect the remote device first!", "DM24.8 Firmware Utility", MessageBoxButton.OK);
                    return;
                }

                // Each run starts as Mantix device 1, so the first MCU branch of the 0x302 handler
                // applies.
                XCoreData.coreData.APP_ID = FinalConst.APPID_MANTIX;
                XCoreData.coreData.Device_ID = 1;

                //Start program here 
                mainWindow.resetProgram();
                // The run goes through resetProgram, then checkWithBegin, then begin_programTotal
                // with the current generate type.
                mainWindow.checkWithBegin();
                mainWindow.begin_programTotal(mainWindow.generateType);
            }
        }

        /// <summary>
        /// Picks the segment count of the current application's firmware slot: Mantix 0, or 2 for
        /// devid1763; RPM 3, RIO100 4, RVA200 5, RVC1000 6, and sends it to the device with
        /// sendCMD_MCU_EnterReady. dataLen stays 0 when the slot is not loaded or the application
        /// is unknown; nothing is sent while the client is disconnected.
        /// </summary>
        public void sendLoop_MCU_EnterReady()
        {
            // Runs on the timer's thread-pool thread; while the client is disconnected a tick
            // sends nothing and the timer keeps running.
            if (NetCilent.netCilent.isConnected())
            {
                ushort App_ID = XCoreData.coreData.APP_ID;
                ushort Device_ID = XCoreData.coreData.Device_ID;
                int dataLen = 0;
                switch (App_ID)
                {
                    case FinalConst.APPID_MANTIX:
                        // Device_ID set by sendcmd_MCU1763 to devid1763 picks slot 2; any other
                        // device id uses slot 0.
                        if (Device_ID != XCoreData.coreData.devid1763) // send to mcu1 
                        {
                            if (XCoreData.coreData.firmware_loaded[0])
                            {
                                dataLen = XCoreData.coreData.firmware_segment[0];
                            }
                        }
                        else
                        {
                            if (XCoreData.coreData.firmware_loaded[2])
                            {
                                dataLen = XCoreData.coreData.firmware_segment[2];
                            }
                        }
                        break;
                    case FinalConst.APPID_RPM:
                        if (XCoreData.coreData.firmware_loaded[3])
                        {
                            dataLen = XCoreData.coreData.firmware_segment[3];
                            System.Diagnostics.Debug.WriteLine("rpm200  read segment is : {0}", dataLen);
                        }
                        break;
                    case FinalConst.APPID_RIO100:
                        if (XCoreData.coreData.firmware_loaded[4])
                        {
                            dataLen = XCoreData.coreData.firmware_segment[4];
                        }
                        break;
                    case FinalConst.APPID_RVA200:
                        if (XCoreData.coreData.firmware_loaded[5])
                        {
                            dataLen = XCoreData.coreData.firmware_segment[5];
                        }
                        break;
                    case FinalConst.APPID_RVC1000:
                        if (XCoreData.coreData.firmware_loaded[6])
                        {
                            dataLen = XCoreData.coreData.firmware_segment[6];
                        }
                        break;
                }
                // The command is sent even when dataLen stayed 0.
                CMDSender.sendCMD_MCU_EnterReady(App_ID, Device_ID, dataLen);
            }
        }

        private void updateRadioType1_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag is parsed as a number but only written to the debug output.
            RadioButton rb = (RadioButton)(e.OriginalSource);
            string str = (string)rb.Tag;
            int temp = 0;
            if (Int32.TryParse(str, out temp))
            {
                System.Diagnostics.Debug.WriteLine("tag print is : {0} ", temp);
            }
        }

        public void clearTimer()
        {
            mcuLoopTimer.Stop();
            // Unlike stopTimer, Close also releases the timer.
            mcuLoopTimer.Close();
            GC.Collect();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only stopped: the window is hidden, not closed, and starts the same timer again.
            stopTimer();
            DialogResult = true;

            this.Hide();
            // Canceling the close keeps this window object, its fields and its event subscriptions
            // alive, so it can be shown again.
            e.Cancel = true;
        }

        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {


        }


        /// <summary>
        /// The clock may raise this off the UI thread, so sendcmd_MCU1763, which shows message
        /// boxes and starts the timer, is queued to the Dispatcher.
        /// </summary>
        public void clockOverProces(EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
             new ThreadStart(() => { sendcmd_MCU1763(); }));
        }


        public bool readMemoryFileFromLocal(string filepath)
        {
            XCoreData.shareData();
            bool result = false;
            // A file with length 0 returns false before anything is cleared.
            int length = (int)IOBinaryOperation.FileLength(filepath);
            Debug.WriteLine("read file length is : {0}", length);
            if (length > 0)
            {
                // The earlier memory data is cleared as soon as the length is positive, so a file
                // of the wrong size still empties it.
                XCoreData.coreData.clearMemoryRead();
                if (File.Exists(filepath))
                {
                    // Only a file of exactly 99627 bytes is taken into m_meoryRead; any other
                    // length returns false.
                    if (length == 99627)
                    {
                        XCoreData.coreData.m_meoryRead = IOBinaryOperation.ReadBinaryFile(filepath, length);
                        result = true;
                    }
                }
            }
            return result;
        }



        public void clockCountDown(int cDown, EventArgs e)
        {
            // Each countdown tick from the clock is written to the log on the UI thread with the
            // remaining count cDown.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
             new ThreadStart(() => { addLog("The Device is Rebooting . Please wait " + cDown.ToString() + " seconds"); }));
        }





        //load file from local and filp flag ls  

        public bool readFileFromLocal(string filepath, int flag)
        {
            XCoreData.shareData();
            bool result = false;
            int length = (int)IOBinaryOperation.FileLength(filepath);
            Debug.WriteLine("read file length is : {0}   flag is :{1}", length, flag);
            if (length > 0)
            {
                // The segment count is computed from the byte length and stored in slot flag
                // before the file is checked for existence.
                int segment = XCoreData.coreData.firmware_segment[flag] = IOBinaryOperation.CalcDataSegments_fromFileLen(length);
                Debug.WriteLine("read file with seg flag {0} segment {1}", flag, segment);

                // The slot's buffer is prepared for length bytes before the copy fills it.
                XCoreData.coreData.initFirmwareData(length, flag);//init the container here 
                byte[] tmp = new byte[length];
                if (File.Exists(filepath))
                {
                    tmp = IOBinaryOperation.ReadBinaryFile(filepath, length);
                    // Copies length bytes into the slot buffer, which must hold at least that many
                    // bytes.
                    Array.Copy(tmp, XCoreData.coreData.m_fileWare[flag], length);
                    result = true;
                    int file_len = XCoreData.coreData.m_fileWare[flag].Length;
                    Debug.WriteLine("file mcu length is : {0}  tmp length is : {1} ", file_len, tmp.Length);
                }

            }
            return result;
        }

        /// <summary>
        /// the function will check the  memoryfrom local  and  start to load  memory from local on file and send the memory data to remote host 
        /// </summary>
        public void loadMemory_fromLocal()
        {
            Debug.WriteLine("load memory from local");
            // The dialog opens in the program folder and accepts only existing .Memy files.
            openDlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            openDlg.Filter = "Memory File|*.Memy";
            openDlg.CheckFileExists = true;
            bool? userClickOK = openDlg.ShowDialog();
            if (userClickOK == true)
            {
                string filepath = openDlg.FileName;
                if (readMemoryFileFromLocal(filepath))//local load  success 
                {

                    // The import command goes out only while connected; otherwise the loaded bytes
                    // just stay in m_meoryRead.
                    if (NetCilent.netCilent.isConnected())
                        CMDSender.sendCMD_ImportMemory(0);
                }
            }

        }

        //  firmware ver event
        public string gNumFiles()
        {
            int count = 0;
            // Counts the loaded flags of all seven firmware slots for the message text.
            for (int i = 0; i < 7; i++)
            {
                if (XCoreData.coreData.firmware_loaded[i])
                {
                    count++;
                }
            }
            return String.Format("There are {0} firmware updates that will be updated from top to bottom, please wait", count);
        }

        /// load specical firmware from file 
        //description : load single firmware waraper.
        public void load_fimwareFile(int flag)
        {
            // The file name of each slot comes from FinalConst.FIRMWARE_Files in the lib folder
            // under the program folder.
            string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\lib\\" + FinalConst.FIRMWARE_Files[flag];
            bool result = false;
            // close mcu1 flag first
            XCoreData.coreData.firmware_loaded[flag] = false;
            Debug.WriteLine("file name is : " + filepath);
            if (File.Exists(filepath))
            {
                Debug.WriteLine("file is exist ");
                result = readFileFromLocal(filepath, flag);

                XCoreData.coreData.firmware_loaded[flag] = result;

            }
            else
            {
                Debug.WriteLine("file is not exist ");
                XCoreData.coreData.firmware_loaded[flag] = result = false;

            }
            // The version shown in the success line is read from m_fileWareVer[flag];
            // readFileFromLocal does not set it.
            string str_suc = String.Format("{0} loaded sucessfull ,firmware version: {1}", FinalConst.STRFirmares[flag], (XCoreData.coreData.m_fileWareVer[flag]));
            string str_fail = String.Format("{0} firmware file does not exists or loaded failure ", FinalConst.STRFirmares[flag]);

            addLog(result ? str_suc : str_fail);

        }

        public string getFirmwareVerStr()
        {
            // The format indices reorder the arguments: Dsp Ver shows slot 0, Mcu Ver slot 1 and
            // McuII Ver slot 2.
            return string.Format("\nDsp Ver: {1} Mcu Ver: {0}  McuII Ver: {2}", XCoreData.coreData.m_fileWareVer[1], XCoreData.coreData.m_fileWareVer[0], XCoreData.coreData.m_fileWareVer[2]);
        }


        /// <summary>
        /// window load function to initial the para correctly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // The six labels show slots 0, 1, 2, 3, 5 and 6; slot 4 has no label.
            lab0.Text = XCoreData.coreData.m_fileWareVer[0];
            lab1.Text = XCoreData.coreData.m_fileWareVer[1];
            lab2.Text = XCoreData.coreData.m_fileWareVer[2];
            lab3.Text = XCoreData.coreData.m_fileWareVer[3];
            lab4.Text = XCoreData.coreData.m_fileWareVer[5];
            lab5.Text = XCoreData.coreData.m_fileWareVer[6];
            // Going through -1 first makes the later selection a real change, so
            // VerCombobox_SelectionChanged runs even when the index is the same as before.
            verCombobox.SelectedIndex = -1;
            verCombobox.ItemsSource = FinalConst.VersionsDisplayNames;
            // The version list is offset by two from Dev_Ver, so Dev_Ver 3 selects entry 1.
            verCombobox.SelectedIndex = MW.Dev_Ver - 2;
        }

        public void Start()//为了外部调用本窗口时重新调整，重新绘制窗体
        {
            // Same refresh as Window_Loaded, for when the hidden window is shown again.
            lab0.Text = XCoreData.coreData.m_fileWareVer[0];
            lab1.Text = XCoreData.coreData.m_fileWareVer[1];
            lab2.Text = XCoreData.coreData.m_fileWareVer[2];
            lab3.Text = XCoreData.coreData.m_fileWareVer[3];
            lab4.Text = XCoreData.coreData.m_fileWareVer[5];
            lab5.Text = XCoreData.coreData.m_fileWareVer[6];
            verCombobox.SelectedIndex = -1;
            verCombobox.ItemsSource = FinalConst.VersionsDisplayNames;
            verCombobox.SelectedIndex = MW.Dev_Ver - 2;
        }

        private void VerCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the -1 set by Window_Loaded and Start; each real choice reloads that version's
            // firmware set and its ini settings, then refreshes the labels.
            if (verCombobox.SelectedIndex != -1)
            {
                int selectedIndex = verCombobox.SelectedIndex;
                XCoreData.coreData.FirewareManager.loadFirmwares(selectedIndex);
                MW.readIniFile(selectedIndex);
                lab0.Text = XCoreData.coreData.m_fileWareVer[0];
                lab1.Text = XCoreData.coreData.m_fileWareVer[1];
                lab2.Text = XCoreData.coreData.m_fileWareVer[2];
                lab3.Text = XCoreData.coreData.m_fileWareVer[3];
                lab4.Text = XCoreData.coreData.m_fileWareVer[5];
                lab5.Text = XCoreData.coreData.m_fileWareVer[6];
            }
        }

        private void imptMemoryBtn_Click(object sender, RoutedEventArgs e)
        {
            //get  memory from local
            loadMemory_fromLocal();

        }

        private void DSpTest_Click(object sender, RoutedEventArgs e)
        {
            // Starts the MCU2 step directly, with the same slot 2 check as the clock path.
            sendcmd_MCU1763();
        }

        private void logbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the log clears all of it.
            TextBox logboxs = sender as TextBox;
            logboxs.Clear();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Starts programming through begin_programTotal_t with argument 0, without the checks
            // or status resets of the update button.
            mainWindow.begin_programTotal_t(0);
        }
    }
}
