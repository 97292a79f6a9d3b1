/*
 * Starts a debug run on the devices in m_DevList, stops it, runs an on/off cycling test, and
 * checks the motor parameter text boxes. ExecuteDebugOpt rebuilds the status bar and pauses the
 * read thread. For each device, until a step fails, it sets the device ID, reads calibration
 * registers, writes a configuration block and a follow-up register group through DllDebuggerAPI,
 * and then starts the BackgroundWorker bw and the timer. bw_DoWork hands the polling to
 * PollDeviceStatus. ExecuteStopOperation sends a zero speed value, cancels bw and resets the
 * buttons, while the on/off test parses its fields into m_sOnOffTestCfg, sets OnTimer and
 * OffTimer, starts the motor and starts timeThread.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;


using Button = System.Windows.Controls.Button;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace IxbeZo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns the first failing code, or otherwise the result of the last device command sent.
        /// An early return skips the remaining devices and the start of bw and the blinking
        /// animations.
        /// </summary>
        private int ExecuteDebugOpt()
        {
            int i32Ret = 1;
            bool bRet = false;
            // InitParamBeforeDebug must succeed before any UI is touched, and its failure code is
            // returned unchanged.
            i32Ret = InitParamBeforeDebug();
            if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
            {
                return i32Ret;
            }

            // The status bar is rebuilt with seven items in a fixed order: device label (0),
            // status text (1), elapsed label (2), elapsed value (3), comm ellipse (4), motor
            // status (5) and progress bar (6). The later stages fetch item 6 with "as
            // ProgressBar", so adding or reordering items here makes those lookups return null.
            statusBar1.Items.Clear();
            TextBlock tbDevInfoSta = new TextBlock();
            tbDevInfoSta.Text = "Device:";
            tbDevInfoSta.Width = 50d;
            tbDevInfoSta.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(tbDevInfoSta);

            TextBlock tbStaSta = new TextBlock();
            tbStaSta.Text = "Debugging...";
            tbStaSta.Width = 80d;
            tbStaSta.HorizontalAlignment = HorizontalAlignment.Left;
            tbStaSta.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(tbStaSta);

            TextBlock tbElapsedTimeLabe = new TextBlock();
            tbElapsedTimeLabe.Text = "Elaps Time:";
            tbElapsedTimeLabe.Width = 80d;
            statusBar1.Items.Add(tbElapsedTimeLabe);

            // Holds a placeholder only, since this method never updates the elapsed time.
            TextBlock tbElapsedTimeValue = new TextBlock();
            tbElapsedTimeValue.Text = "00:00:00";
            tbElapsedTimeValue.Width = 80d;
            statusBar1.Items.Add(tbElapsedTimeValue);

            Ellipse commstatus = new Ellipse();
            commstatus.HorizontalAlignment = HorizontalAlignment.Right;
            commstatus.VerticalAlignment = VerticalAlignment.Center;
            commstatus.Width = 12d;
            commstatus.Height = 12d;
            commstatus.Fill = Brushes.YellowGreen;
            statusBar1.Items.Add(commstatus);
            TextBlock tbMotorStatus = new TextBlock();
            // The builder is filled by GetMotorStatusByIndex with index 4, and its text is copied
            // into tbMotorStatus on the next lines.
            StringBuilder sbDevStatus = new StringBuilder();
            sbDevStatus.Capacity = 30;
            GetMotorStatusByIndex(sbDevStatus, 4);

            tbMotorStatus.Text = sbDevStatus.ToString();
            tbMotorStatus.Width = 80d;
            statusBar1.Items.Add(tbMotorStatus);

            ProgressBar progressBar = new ProgressBar();
            progressBar.Width = 480d;
            progressBar.Height = 20d;
            // Animates the bar from its current value to 20 over one second. Later stages use the
            // same pattern on the same bar with targets of 70, 90 and 100.
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation doubleanimation = new DoubleAnimation(20, duration);
            progressBar.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
            ToolTip content = new ToolTip();
            content.Content = "downloading: 20%";
            progressBar.ToolTip = content;
            statusBar1.Items.Add(progressBar);

            // Clears the fault status and shows the zero in textBox_FaultStatus before any device
            // command is sent.
            m_byFaultStatus = 0;
            textBox_FaultStatus.Text = m_byFaultStatus.ToString();

            GetFaultStringByIndex(sbDevStatus, m_byFaultStatus);
            // The read thread is paused before the first device command in the loop below.
            SurspendReadThread();


            // i32OptVal is later passed to bw.RunWorkerAsync and arrives in bw_DoWork as
            // e.Argument.
            i32OptVal = 0;
            // With an empty m_DevList the loop body never runs, and the method returns the value
            // from InitParamBeforeDebug. Devices configured in earlier passes stay configured when
            // a later pass fails.
            for (int i = 0; i < m_DevList.Count; i++)
            {
                // A device that finished an earlier task goes back to WS_READY, so a rerun is
                // allowed. Any other non-ready state fails the whole call with E_RET_FAIL.
                if (m_DevList.ElementAt(i).DevWorkState == CDevListItemData.WORKER_STATE.WS_ENDEDTASK)
                    m_DevList.ElementAt(i).DevWorkState = CDevListItemData.WORKER_STATE.WS_READY;

                if (m_DevList.ElementAt(i).DevWorkState != CDevListItemData.WORKER_STATE.WS_READY)
                    return (int)E_MstrRetTyp.E_RET_FAIL;
                // m_dwOkFailFlag and dtBeginTime are set again in every pass, so with several
                // devices they hold the values of the last device reached.
                m_dwOkFailFlag = 0;

                dtBeginTime = System.DateTime.Now;
                // This call must succeed before the DLL calls that follow in the pass, and its
                // code is returned unchanged.
                i32Ret = SetCurrentDevID();
                if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                    return i32Ret;

                //配置裸烧工作模式
                byte byOptType = 4;
                byte byAccType = 19;
                bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byAccType);
                //bRet false means fail to execute command
                if (bRet == false)
                {
                    i32Ret = (int)E_MstrRetTyp.E_RET_DEBUGGER_EXECUTE_FAIL;
                    return i32Ret;
                }
                // Builds a three-entry read request from the first three addresses of sPreReg,
                // with the values zeroed. The pass-through call with 0 fills adwRegVal, which is
                // read back below.
                sPreCcfgReg.byRegisterNum = 3;
                for (int j = 0; j < sPreCcfgReg.byRegisterNum; ++j)
                {
                    sPreCcfgReg.adwRegAdd[j] = sPreReg.adwRegAdd[j];
                    sPreCcfgReg.adwRegVal[j] = 0;
                }
                //读取校准参数
                i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreCcfgReg);
                if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                {
                    i32Ret = (int)E_MstrRetTyp.E_RET_DEBUGGER_EXECUTE_FAIL;
                    return i32Ret;
                }
                // Keeps the low 6 bits of the value read and adds them to the stored value's low
                // byte shifted left by 6, and the byte cast keeps the low 8 bits. Example: read
                // 0xC5 gives 0x05, and stored 0x12 gives 0x480 + 0x05 = 0x485, which is stored as
                // 0x85. sPreReg is updated in place, so each device pass starts from the value
                // left by the previous pass.
                byte byTmp = (byte)sPreCcfgReg.adwRegVal[0];
                {
                    byTmp &= 0x3f;
                    sPreReg.adwRegVal[0] = (byte)(((sPreReg.adwRegVal[0] & 0x00ff) << 6) + byTmp);
                }
                // An entry whose low byte is exactly 0x01 gains bit 0x20, and any other value has
                // bit 0x20 cleared with the 0xdf mask. Example: 0x01 becomes 0x21, and on a second
                // pass 0x21 becomes 0x01.
                byTmp = (byte)sPreReg.adwRegVal[2];
                if (byTmp == 0x01)
                    sPreReg.adwRegVal[2] = sPreReg.adwRegVal[2] | 0x20;
                else
                    sPreReg.adwRegVal[2] = sPreReg.adwRegVal[2] & 0xdf;


                
                //写入配置命令至开发板
                //configure word total = configure param + section header
                sPreReg.byRegisterNum = 0x23;

                // Writes the configuration up to three times. A status other than 0x01 ends the
                // loop at once. A status of 0x01 on the second pass triggers an I2C address scan,
                // and a second 0x01 after the scan, or 0x01 on all three passes, fails the whole
                // operation.
                for (int j = 0; j < 3; j++)
                {
                    // The write result is ORed with GetCommStatus's result and compared with
                    // E_RET_SUCCESS. Any mismatch shows the USB message and returns the combined
                    // value.
                    i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreReg);
                    i32Ret |= GetCommStatus();
                    if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                    {
                        MessageBox.Show("usb communication fail.");
                        return i32Ret;
                    }
                    if (m_byCommunicationStatus == 0x01)
                    {
                        if (j == 1)
                        {
                            i32Ret = ScanI2CAddrDevID();
                            if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                            {
                                MessageBox.Show("usb communication fail.");
                                return i32Ret;
                            }
                            if (m_byCommunicationStatus == 0x01)
                            {
                                return (int)E_MstrRetTyp.E_RET_FAIL;
                            }
                        }
                    }
                    else
                        break;
                }
                // Reached after a break or after all three passes. A status still at 0x01 here
                // means the third pass also reported 0x01.
                if (m_byCommunicationStatus == 0x01)
                    return (int)E_MstrRetTyp.E_RET_FAIL;

                // Item 6 is the progress bar added during the status bar setup, and Refresh
                // redraws the status bar after the update.
                ProgressBar progressBar1 = statusBar1.Items.GetItemAt(6) as ProgressBar;
                Duration pb1duration = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation du1animation = new DoubleAnimation(70, pb1duration);
                progressBar1.BeginAnimation(ProgressBar.ValueProperty, du1animation);
                ToolTip du1content = new ToolTip();
                du1content.Content = "downloading:70%";
                progressBar1.ToolTip = du1content;
                statusBar1.Items.Refresh();

                // Five follow-up entries are copied from sPreReg indices 35 to 39, which come
                // right after the 35 (0x23) configuration entries. sPreReg.byRegisterNum becomes
                // 40, so sPreReg's arrays need at least 40 entries.
                sPreCcfgReg.byRegisterNum = 5;
                sPreReg.byRegisterNum = 0x23;
                //configure word total = configure param + section header
                sPreReg.byRegisterNum += sPreCcfgReg.byRegisterNum;

                for (int j = 0; j < sPreCcfgReg.byRegisterNum; ++j)
                {
                    sPreCcfgReg.adwRegAdd[j] = sPreReg.adwRegAdd[35 + j];
                    sPreCcfgReg.adwRegVal[j] = sPreReg.adwRegVal[35 + j];
                }

                // The operation type is switched before the five-entry group in sPreCcfgReg is
                // sent with argument 1.
                byOptType = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                byAccType = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
                bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byAccType);
                //bRet false means fail to execute command
                if (bRet == false)
                {
                    i32Ret = (int)E_MstrRetTyp.E_RET_DEBUGGER_EXECUTE_FAIL;
                    return i32Ret;
                }

                // If a previous poll is still running, _sTotalStepCnt is set to 0 first, which is
                // the same value CancelBackWorker writes, and the thread waits 10 ms before the
                // write. Otherwise the write goes out directly.
                if (bw.IsBusy == false)
                {

                    i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreCcfgReg);
                }
                else
                {
                    DllDebuggerAPI._sTotalStepCnt = 0;
                    Thread.Sleep(10);
                    i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreCcfgReg);
                }

                //使用命令下写，不需要下写校准参数
                if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                    return i32Ret;

                // Same bar update at 90% once the follow-up group is written.
                ProgressBar progressBar2 = statusBar1.Items.GetItemAt(6) as ProgressBar;
                Duration pb2duration = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation da2animation = new DoubleAnimation(90, pb2duration);
                progressBar2.BeginAnimation(ProgressBar.ValueProperty, da2animation);
                ToolTip da2content = new ToolTip();
                da2content.Content = "downloading:90%";
                progressBar2.ToolTip = da2content;
                statusBar1.Items.Refresh();

                // For any speed control mode other than 2, register address 4 gets a
                // read-modify-write that clears only bit 0. Example: a read of 0x05 is written
                // back as 0x04. The byte cast also drops any bits above the low 8. A false bRet or
                // a failed read is reported together as one failure.
                byte byTemp = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
                if (byTemp != 2)
                {
                    sPreCcfgReg.byRegisterNum = 1;
                    sPreCcfgReg.adwRegAdd[0] = 4;
                    sPreCcfgReg.adwRegVal[0] = 0;
                    byTemp = 0;

                    byOptType = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
                    byAccType = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
                    bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byAccType);

                    i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref sPreCcfgReg);
                    if ((bRet == false) || (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS))
                    {
                        MessageBox.Show("clear override fail..");
                        return (int)E_MstrRetTyp.E_RET_DEBUGGER_EXECUTE_FAIL;
                    }
                    byTemp = (byte)sPreCcfgReg.adwRegVal[0];
                    sPreCcfgReg.adwRegVal[0] = byTemp & 0xfeu;

                    i32Ret = DllDebuggerAPI.DLL_FT8215CmdPassThrough(1, ref sPreCcfgReg);
                    if (i32Ret != (int)E_MstrRetTyp.E_RET_SUCCESS)
                    {
                        MessageBox.Show("clear override fail..");
                        return (int)E_MstrRetTyp.E_RET_DEBUGGER_EXECUTE_FAIL;
                    }
                }
                // Reached whether or not the register 4 step ran, and sets the bar to 100%.
                ProgressBar progressBar3 = statusBar1.Items.GetItemAt(6) as ProgressBar;
                Duration duration3 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation da3animation = new DoubleAnimation(100, duration3);
                progressBar3.BeginAnimation(ProgressBar.ValueProperty, da3animation);
                ToolTip da3content = new ToolTip();
                da3content.Content = "100%, write register completely";
                progressBar3.ToolTip = da3content;
                statusBar1.Items.Refresh();


                // The fault status is cleared again just before polling starts.
                m_byFaultStatus = 0;

                // Set to 1 before the worker is started. CancelBackWorker and ExecuteStopOperation
                // set it back to 0.
                DllDebuggerAPI._sTotalStepCnt = 1;
                // Polling is resumed here, so the pause taken above is no longer pending.
                m_wMotorFlag = 0;
                #region BackGround Worker
                // The timer and worker start only when bw is idle. A worker that is still busy
                // keeps running with its earlier argument, and the timer is not restarted here.
                if (bw.IsBusy == false)
                {
                    timer.Start();
                    bw.RunWorkerAsync(i32OptVal);
                }
                #endregion

                // The flag ellipse and status LED each get a storyboard that fades opacity from 1
                // to 0 in 0.5 s, reverses automatically and repeats forever, so each blink cycle
                // takes one second. SnapshotAndReplace replaces any opacity animation already
                // running. Passing true makes the storyboard controllable, so it can later be
                // stopped through the same storyboard and element. The fields are overwritten on
                // every device pass.
                flagEllipse.Fill = Brushes.YellowGreen;
                lblMessage.Content = "Running...";
                da = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.5)));
                da.Name = "ani";
                da.AutoReverse = true;
                da.RepeatBehavior = RepeatBehavior.Forever;
                myStoryboard = new Storyboard();
                myStoryboard.Children.Add(da);
                Storyboard.SetTargetName(da, flagEllipse.Name);
                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));

                myStoryboard.Begin(flagEllipse, HandoffBehavior.SnapshotAndReplace, true);

                daStatusLed = new DoubleAnimation(1.0, 0.0, new Duration(TimeSpan.FromSeconds(0.5)));
                daStatusLed.Name = "ani";
                daStatusLed.AutoReverse = true;
                daStatusLed.RepeatBehavior = RepeatBehavior.Forever;
                myStaustStoryboard = new Storyboard();
                myStaustStoryboard.Children.Add(daStatusLed);
                Storyboard.SetTargetName(daStatusLed, StatusLed.Name);
                Storyboard.SetTargetProperty(daStatusLed, new PropertyPath(UIElement.OpacityProperty));

                myStaustStoryboard.Begin(StatusLed, HandoffBehavior.SnapshotAndReplace, true);

            }

            // After a successful pass this holds the code of the last pass-through call.
            return i32Ret;
        }
        /// <summary>
        /// CancelAsync only raises CancellationPending, so PollDeviceStatus must check it to end.
        /// It also throws unless bw has WorkerSupportsCancellation enabled.
        /// </summary>
        private void CancelBackWorker()
        {
            DllDebuggerAPI._sTotalStepCnt = 0;

            bw.CancelAsync();
            timer.Stop();
        }
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs on a thread-pool thread, so PollDeviceStatus must not touch WPF controls directly.
        /// Its return value becomes e.Result for the RunWorkerCompleted handler.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        { 
            BackgroundWorker worker = sender as BackgroundWorker;

            e.Result = PollDeviceStatus(worker, e);
        }

        //Stop and Run switch.
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Records the stop as the current button operation before the stop sequence runs.
            m_eBtnOptType = E_BtnOptType.eBtn_OPT_STOP;
            ExecuteStopOperation();
        }
        /// <summary>
        /// A speed control value of 0 is stored and then sent with ExecuteDebugOperation, whose
        /// code is not checked. The method returns true on every path.
        /// </summary>
        private bool ExecuteStopOperation()
        {
            byte byTmp = 0;

            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTmp;
            int i32Ret = ExecuteDebugOperation();

            DllDebuggerAPI._sTotalStepCnt = 0;
            CancelBackWorker();
            timer.Stop();

            bool bRet = true;
            // With the on/off test enabled, HandleOnoffDisplay(true) re-enables the test fields
            // and checkbox and Debug is disabled. Otherwise the on/off button is disabled and
            // Debug and Stop are enabled.
            byTmp = m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn;
            if (byTmp == 1)
            {
                HandleOnoffDisplay(bRet);
                btnDebug.IsEnabled = !bRet;
            }
            else
            {
                btn_OnOffTest.IsEnabled = !bRet;
                btnDebug.IsEnabled = bRet;
                btnStop.IsEnabled = bRet;

            }
            // These flags are reset last, after the buttons are updated.
            m_bCanceled = true;
            m_bStartFlag = false;
            m_bStopFlag = false;
            return true;
        }


        /// <summary>
        /// Reads checkBox_EnNewOnOffTest's state, updates the field enabling, then stores 1 or 0 in
        /// byOnOffTestEn. checkBox_EnNewOnOffTest_Click does the same steps in the opposite order.
        /// </summary>
        private void checkBox_EnOnOffTest_Click(object sender, RoutedEventArgs e)
        {
            bool bCheckedBox = false;
            bCheckedBox = checkBox_EnNewOnOffTest.IsChecked == true;
            InitOnOffConfig(bCheckedBox);

            if (bCheckedBox)
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 1;
            else
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 0;

        }

        /// <summary>
        /// Enables the five test fields to match bChecked. With a device found and the test
        /// checked, only the on/off button is enabled. Otherwise the on/off button is disabled and
        /// Debug and Stop follow m_bFindDev. Always returns true.
        /// </summary>
        private bool InitOnOffConfig(bool bChecked)
        {
            textBox_StartDuty.IsEnabled = bChecked;
            textBox_StopDuty.IsEnabled = bChecked;
            textBox_StartDurationTime.IsEnabled = bChecked;
            textBox_StopDurationTime.IsEnabled = bChecked;
            textBox_TotalOnOffCnt.IsEnabled = bChecked;

            if (m_bFindDev == true && bChecked == true)
            {
                btn_OnOffTest.IsEnabled = true;
                btnDebug.IsEnabled = false;
                btnStop.IsEnabled = false;
            }
            else
            {
                btn_OnOffTest.IsEnabled = false;
                btnDebug.IsEnabled = m_bFindDev;
                btnStop.IsEnabled = m_bFindDev;

            }

            return true;
        }
        /// <summary>
        /// 设置启动、停止占空比，启动、停止持续时间和启停运行总次数可编辑状态值
        /// </summary>
        private bool HandleOnoffDisplay(bool bCtrlShow)
        {
            // bCtrlShow false locks the checkbox during a test, and true unlocks it. The fields
            // are changed only while the checkbox is checked. With byOnOffTestEn at 1, Stop gets
            // the opposite of bCtrlShow and Debug the same value, so during a test only Stop is
            // enabled.
            bool bCheckedBox = false;
            byte byOnOffTestEn = 0;

            bCheckedBox = checkBox_EnNewOnOffTest.IsChecked == true;
            if (bCheckedBox == true)
            {
                InitOnOffConfig(bCtrlShow);
            }

            checkBox_EnNewOnOffTest.IsEnabled = bCtrlShow;

            byOnOffTestEn = m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn;
            if (byOnOffTestEn == 1)
            {
                {
                    btnStop.IsEnabled = !bCtrlShow;
                    btnDebug.IsEnabled = bCtrlShow;
                }
            }
            return true;
        }

        /// <summary>
        /// The test runs only while checkBox_EnNewOnOffTest is checked.
        /// </summary>
        private void btn_OnOffTest_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_EnNewOnOffTest.IsChecked == true)
                btn_OnOffTest_Display_Click(sender, e);
        }
        private void btn_OnOffTest_Display_Click(object sender, RoutedEventArgs e)
        {
            DateTime dtTime = System.DateTime.Now;
            string szDateLogFile;

            // The timestamp uses the yyyy_MM_dd_HH_mm_ss format and is joined to the current
            // directory's log subfolder with an .xls extension, giving one file name per test
            // start.
            szDateLogFile = dtTime.ToString("yyyy_MM_dd_HH_mm_ss");

            m_strFilePath = Environment.CurrentDirectory + "\\log" + "\\FT8215_" + szDateLogFile + ".xls";

            bool btCloseOrShow = false;

            // Locks the test fields before parsing. The catch block unlocks them again with
            // HandleOnoffDisplay(true).
            HandleOnoffDisplay(btCloseOrShow);

            byte byValue = 0;

            m_eBtnOptType = E_BtnOptType.eBtn_OPT_ON_OFF_TEST;

            UInt16 usValue;
            try
            {
                string strTmp = textBox_StartDuty.Text;
                // Convert.ToByte throws on non-numeric text or values above 255; the test then does
                // not start and the on/off fields come back. Valid inputs are 0 to 255.
                byValue = Convert.ToByte(strTmp, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = byValue;

                strTmp = textBox_StopDuty.Text;
                byValue = Convert.ToByte(strTmp, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = byValue;

                strTmp = textBox_StartDurationTime.Text;
                byValue = Convert.ToByte(strTmp, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = byValue;

                strTmp = textBox_StopDurationTime.Text;
                byValue = Convert.ToByte(strTmp, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = byValue;

                strTmp = textBox_TotalOnOffCnt.Text;
                // ToUInt16 accepts 0 to 65535. When any field throws, the fields parsed before it
                // have already been stored in m_sOnOffTestCfg.
                usValue = Convert.ToUInt16(strTmp, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = usValue;
            }
            catch (Exception)
            {
                MessageBox.Show("invalid value, please input decimal integers: duty and duration between 0 and 255, total count between 0 and 65535.");
                HandleOnoffDisplay(true);
                return;
            }
            // Counters are zeroed only after every field has parsed, then shown in their text
            // boxes.
            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = 0;

            usValue = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
            textBox_DoneCnt.Text = usValue.ToString();
            usValue = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
            textBox_FailCnt.Text = usValue.ToString();

            // The start and stop durations in seconds, so each timer period ranges from 0 to 255 s.
            byte byStartDuration = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration;
            byte byStopDuration = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration;
            // Example: a start duration of 5 and a stop duration of 3 give a 5 s OnTimer and a 3 s
            // OffTimer.
            OnTimer.Interval = TimeSpan.FromSeconds(byStartDuration);
            OffTimer.Interval = TimeSpan.FromSeconds(byStopDuration);

            int i32RetFirst = 0;
            //先运行电机起来
            byValue = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
            // The motor is first driven at the start duty through bySpdCtrl. The flags below are
            // set whatever ExecuteDebugOperation returns.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byValue;
            i32RetFirst = ExecuteDebugOperation();
            if (checkBox_LogEn.IsChecked == true)
            {
                LogWriteDataToTxt();
            }


            {
                OutputDebugString("begin onoff test..\r\n");
                // Marks the test as started and not finished, canceled or stopped.
                // ExecuteStopOperation later sets m_bCanceled and clears the start flag.
                m_bFinishedTest = false;
                m_bCanceled = false;
                m_bStartFlag = true;
                m_bStopFlag = false;

                // A Thread can be started only once, and a second Start throws
                // ThreadStateException. timeThread is therefore started on the first test only,
                // and later tests change only the flags above.
                if(timeThread.ThreadState == System.Threading.ThreadState.Unstarted)
                    timeThread.Start();

            }

        }

        /// <summary>
        /// Byte.Parse throws on non-numeric text or on values above 255, and the range check then
        /// limits the value to 1 to 20. Example: "25" parses but fails the range, and "300"
        /// overflows and is caught. On failure the text is restored from byJiDuiShu when
        /// m_byIsLoadDefault is 1, and otherwise from the "TextBox_JiDuiShu" resource. The value is
        /// not stored here, because the callers do that.
        /// </summary>
        private int CheckJiDuiShuValidation()
        {
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            string strVal = textBox_JiDuiShu.Text;
            byte value;
            bool bRet;


            {
                try
                {
                    value = Byte.Parse(strVal);
                    bRet = ((value >= 1) && (value <= 20)) ? true : false;
                    if (bRet == false)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 1 and 20.");
                        i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    }
                }
                catch (System.Exception)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 1 and 20.");
                    i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                }


                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                {
                    if (m_byIsLoadDefault == 1)
                        textBox_JiDuiShu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu.ToString();
                    else
                        textBox_JiDuiShu.Text = (string)this.FindResource("TextBox_JiDuiShu");
                }

            }

            return i32Ret;
        }

        /// <summary>
        /// Enter validates and then stores through HandleJiDuiShuShow. An invalid value leaves the
        /// configuration unchanged.
        /// </summary>
        private void textBox_JiDuiShu_KeyDown(object sender, KeyEventArgs e)
        {
            int i32Ret;
            if (e.Key == Key.Return)
            {
                i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
                i32Ret = CheckJiDuiShuValidation();
                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                    return;

                HandleJiDuiShuShow();
            }
        }
        private void textBox_JiDuiShu_LostFocus(object sender, RoutedEventArgs e)
        {
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            i32Ret = CheckJiDuiShuValidation();
            if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                return;

            byte byValue;
            {
                // Parses the same text that validation just accepted, so the value is within 1 to
                // 20.
                byValue = Byte.Parse(textBox_JiDuiShu.Text);
                m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = byValue;
            }
        }
        /// <summary>
        /// Parses without a try block, so it should only run after CheckJiDuiShuValidation
        /// succeeds. It always returns 0.
        /// </summary>
        private int HandleJiDuiShuShow()
        {
            byte byValue;
            byValue = Byte.Parse(textBox_JiDuiShu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = byValue;

            return 0;
        }

        /// <summary>
        /// float.Parse uses the current culture, and the range is 0 to 200 inclusive. NaN fails
        /// both comparisons and is rejected. This handler only validates and restores, and leaves a
        /// valid value in the text box without writing it to m_sMotorParamCfg.
        /// </summary>
        private void textBox_DianZu_LostFocus(object sender, RoutedEventArgs e)
        {
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            string strVal = textBox_DianZu.Text;
            float value;
            bool bRet;
            {
                try
                {
                    value = float.Parse(strVal);
                    bRet = ((value >= 0.0) && (value <= 200.00)) ? true : false;
                    if (bRet == false)
                    {
                        MessageBox.Show("invalid value, please input float between 0.0 and 200.00");
                        i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    }

                }
                catch (System.Exception)
                {
                    MessageBox.Show("invalid value, please input float between 0.0 and 200.00.");
                    i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                }
                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                {
                    if (m_byIsLoadDefault == 1)
                        textBox_DianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu.ToString();
                    else
                        textBox_DianZu.Text = (string)this.FindResource("TextBox_DianZu");
                }
            }
        }
        /// <summary>
        /// Same pattern with an inclusive range of 0 to 1, restoring from fDianGan or the
        /// "TextBox_DianGan" resource.
        /// </summary>
        private void textBox_DianGan_LostFocus(object sender, RoutedEventArgs e)
        {
            string strVal = textBox_DianGan.Text;
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            float value;
            bool bRet;
            {
                try
                {
                    value = float.Parse(strVal);
                    bRet = ((value >= 0.0) && (value <= 1.0)) ? true : false;
                    if (bRet == false)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.00000 and 1.00000.");
                        i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    }

                }
                catch (System.Exception)
                {
                    MessageBox.Show("invalid value, please input float data between 0.00000 and 1.00000.");
                    i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                }
                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                {
                    if (m_byIsLoadDefault == 1)
                        textBox_DianGan.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan.ToString();
                    else
                        textBox_DianGan.Text = (string)this.FindResource("TextBox_DianGan");
                }
            }
        }
        /// <summary>
        /// Same pattern with an inclusive range of 0 to 100, restoring from fFanDianDongShi or its
        /// resource.
        /// </summary>
        private void textBox_FanDianDongShi_LostFocus(object sender, RoutedEventArgs e)
        {
            string strVal = textBox_FanDianDongShi.Text;
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            float value;
            bool bRet;
            {
                try
                {
                    value = float.Parse(strVal);
                    bRet = ((value >= 0.0) && (value <= 100.00)) ? true : false;
                    if (bRet == false)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0000 and 100.0000.");
                        i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    }

                }
                catch (System.Exception)
                {
                    i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    MessageBox.Show("invalid value, please input float data between 0.0000 and 100.0000.");
                }
                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                {
                    if (m_byIsLoadDefault == 1)
                        textBox_FanDianDongShi.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi.ToString();
                    else
                        textBox_FanDianDongShi.Text = (string)this.FindResource("TextBox_FanDianDongShi");
                }
            }
        }
        /// <summary>
        /// The lower bound is 0.001, so 0 and values such as 0.0005 are rejected. On failure the
        /// text is restored from fCaiYangDDianZu or its resource.
        /// </summary>
        private void textBox_CaiYandDianZu_LostFocus(object sender, RoutedEventArgs e)
        {
            string strVal = textBox_CaiYandDianZu.Text;
            int i32Ret = (int)E_RetCodValues.PARAM_SET_SUCCESS;
            float value;
            bool bRet;
            {
                try
                {
                    value = float.Parse(strVal);
                    bRet = ((value >= 0.001) && (value <= 2.00)) ? true : false;
                    if (bRet == false)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                        i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    }

                }
                catch (System.Exception)
                {
                    i32Ret = (int)E_RetCodValues.PARAM_SET_FAIL;
                    MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                }
                if (i32Ret != (int)E_RetCodValues.PARAM_SET_SUCCESS)
                {
                    if (m_byIsLoadDefault == 1)
                        textBox_CaiYandDianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu.ToString();
                    else
                        textBox_CaiYandDianZu.Text = (string)this.FindResource("TextBox_CaiYandDianZu");
                }
            }
        }

        private void checkBox_EnNewOnOffTest_Click(object sender, RoutedEventArgs e)
        {
            bool bCheckedBox = false;

            bCheckedBox = checkBox_EnNewOnOffTest.IsChecked == true;
            if (bCheckedBox)
            {
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 1;
            }
            else
            {
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 0;
            }
            InitOnOffConfig(bCheckedBox);
        }

        /// <summary>
        /// A flag of 1 shows a green PASS and 2 shows a red FAIL, and both re-enable the verify
        /// button. Any other value leaves the display alone. The flag is cleared on every tick, so
        /// each result is shown once.
        /// </summary>
        private void Downloadtimer_Tick(object sender, EventArgs e)
        {
            if (m_wDownloadFlag == 1)
            {
                OutputDebugString("1");
                Color myColor = Color.FromRgb(0, 255, 0);
                Brush myBrush = new SolidColorBrush(myColor);
                ellipse_Verify.Fill = myBrush;
                label_VerifyStatus.Content = "PASS";
                btn_Verify.IsEnabled = true;
            }
            else if (m_wDownloadFlag == 2)
            {
                OutputDebugString("2");
                ellipse_Verify.Fill = Brushes.Red;
                label_VerifyStatus.Content = "FAIL";
                btn_Verify.IsEnabled = true;
            }
            m_wDownloadFlag = 0;
        }
    }
}
