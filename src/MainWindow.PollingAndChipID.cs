/*
 * Polls a motor-driver board through the DllDebuggerAPI adapter library on a background loop and
 * shows what it reads in the window. Each poll pass decodes a 36-byte big-endian status block into
 * motor state, fault code, a smoothed speed and register words held in window fields. A UI timer
 * then renders those fields into text boxes, a speed gauge and status lamps, and in on/off test
 * mode it counts faults and saves a record. When the worker ends, the completion handler rebuilds
 * the status bar in a fixed six-item layout that the timer later reads by index. The chip-ID and
 * address helpers send register sequences through pass-through calls, most of them after first
 * selecting an adapter operation type. DllDebuggerAPI._sTotalStepCnt switches the loop's device
 * reads on or off, and the suspend/restore pair clears it and sets it again around button-driven
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Automation.Peers;// Needed to build AutomationPeer object
using System.Windows.Automation;

using System.Windows.Interop;
using System.Data;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Refreshes the display from fields written by PollDeviceStatus. It sets controls
        /// directly, so WPF requires it to run on the UI thread. It casts status-bar items 4 and 5
        /// to Ellipse and TextBlock, which matches the layout CompleteWork builds; any other layout
        /// makes those casts throw.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
 
                textBox_MotorStatus.Text=m_byMotorStatus.ToString(); 

                StringBuilder strStatusBuf = new StringBuilder();
                strStatusBuf.Capacity = 30;
                // The builder is passed to GetMotorStatusByIndex, and whatever it then holds
                // becomes the label text. The capacity of 30 is only an initial size.
                GetMotorStatusByIndex(strStatusBuf, m_byMotorStatus);

                lblMessage.Content = strStatusBuf.ToString();

                // Item 5 is the message TextBlock in the status-bar layout, so the bar mirrors the
                // label.
                TextBlock textBlock1 = (TextBlock)statusBar1.Items.GetItemAt(5);
                textBlock1.Text = lblMessage.Content.ToString() ;
                statusBar1.Items.Refresh();

                if (m_byMotorStatus == 7)                 //代表FAULT ，由方案提供的状态机
                {
                    flagEllipse.Fill = Brushes.Red;
                    StringBuilder strFaultBuf = new StringBuilder();
                    strFaultBuf.Capacity = 30;
                    GetFaultStringByIndex(strFaultBuf, m_byFaultStatus);
                    textBox_FaultStatus.Text = m_byFaultStatus.ToString();
                    // The else further down pairs with the inner fault check. So the remembered
                    // fault is cleared only in on/off test mode, and only when the fault code
                    // drops to zero.
                    if(m_eBtnOptType ==E_BtnOptType.eBtn_OPT_ON_OFF_TEST)
                    if(m_byFaultStatus >0)
                    {
                        // Counts each fault once. m_byOldFaultVal holds the last counted code, so
                        // ticks that show 4, 4, 4 add one failure, while a change from 4 to 8
                        // counts again.
                        if( m_byOldFaultVal != m_byFaultStatus)
                        {
                            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt++;           //添加故障统计
                            textBox_FailCnt.Text=m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt.ToString();
                            // Records how many cycles had run when this failure was counted.
                            m_wFailRealCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
                            m_byOldFaultVal = m_byFaultStatus;
                            OutputDebugString("old_val" + m_byOldFaultVal.ToString());

                            // Sets speed control to zero in the config, then runs
                            // ExecuteDebugOperation with it. The remark is assigned before
                            // SaveAsExcel, so that call sees the current fault text.
                            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = 0;
                            ExecuteDebugOperation();

                            m_strFailRemark = strFaultBuf.ToString();
                            OutputDebugString(m_strFailRemark);
                            SaveAsExcel(m_strFilePath);
                        }
                    }
                    else
                    {
                        // Fault code zero clears the remembered value, so the same code counts
                        // again if it comes back.
                        m_byOldFaultVal = 0;
                        OutputDebugString("clear old_val");
                    }
                }
                else
                {
                    // Outside the fault state the lamp turns yellow-green only while the raw speed
                    // is nonzero. Otherwise it keeps its fill, which the stop logic below may
                    // change to yellow.
                    if (m_wRunningSpeed != 0)
                        flagEllipse.Fill = Brushes.YellowGreen;
                    StringBuilder strFaultBuf = new StringBuilder();
                    strFaultBuf.Capacity = 30;
                    GetFaultStringByIndex(strFaultBuf, m_byFaultStatus);
                    textBox_FaultStatus.Text = m_byFaultStatus.ToString();
                }

                // Scales the smoothed speed word against 32767 and truncates. Example: with
                // m_wRunningSpeed 16384 and m_fMotorSpeedBase 3000, 16384/32767*3000 ≈ 1500.05,
                // which gives 1500.
                UInt16 dwMotorSpdSampleVal = (UInt16)((float)m_wRunningSpeed / 32767 * m_fMotorSpeedBase);     //计算电机速度
                if ((dwMotorSpdSampleVal == 0) && (m_byMotorStatus == 0))                                //如果电机速度=0，且电机=STOP状态
                {
                    // Counts down while the motor reads as stopped and an animation is running.
                    // From 3 the counter goes 3→2→1 over two ticks, and the tick that sees 1 ends
                    // the animation.
                    if(myStoryboard !=null)          //动画演示对象为黄色表明动画已经结束,为黄色时结束该对象
                    {
                        if(m_byFlagEllipseStopCnt >0)
                        {
                            if (1 == m_byFlagEllipseStopCnt)
                            {
                                flagEllipse.Fill = Brushes.Yellow;
                                this.myStoryboard.Remove(flagEllipse);
                                myStoryboard = null;
                                // The counter is reset to 6 and then decremented below, so the
                                // next stop starts counting from 5.
                                m_byFlagEllipseStopCnt = 6;

                                Ellipse ellipse1 = (Ellipse)statusBar1.Items.GetItemAt(4);
                                ellipse1.Fill = Brushes.Yellow;

                                TextBlock textBlock2 = (TextBlock)statusBar1.Items.GetItemAt(5);
                                textBlock2.Text = lblMessage.Content.ToString();
                                statusBar1.Items.Refresh();

                               // Once _sTotalStepCnt is zero, PollDeviceStatus skips its device
                               // reads, so the loop stops reading after the motor is seen stopped.
                               DllDebuggerAPI._sTotalStepCnt = 0;
                            }
                        }
                        m_byFlagEllipseStopCnt--;
                    }
                    else
                    {
                        // With no animation running, a stopped motor sets the lamp yellow at once.
                        if(m_byMotorStatus ==0)
                        {
                          flagEllipse.Fill = Brushes.Yellow;  //Assigned brush
                        }
                    }

                }

                // Copies the main lamp colour onto the status-bar Ellipse at item 4 on every tick.
                Ellipse ellipse2 = (Ellipse)statusBar1.Items.GetItemAt(4);
                ellipse2.Fill = flagEllipse.Fill;
                statusBar1.Items.Refresh();

                textBox_TargetSpeed.Text = dwMotorSpdSampleVal.ToString();
                // The gauge gets the same scaled speed that textBox_TargetSpeed shows.
                m_ucGauge.SetValue(dwMotorSpdSampleVal);                               //显示电机速度量表

                //显示寄存器
                string strHex;
                // Each register is shown as four uppercase hex digits, so 255 becomes "0x00FF" and
                // 4660 becomes "0x1234".
                strHex = string.Format("0x{0:X4}", m_wTheta);
                textBox_THETA.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wOmega);
                textBox_OMEGA.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wUDCVal);
                textBox_UDC.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIPDPositionVal);
                textBox_IPDPOSITION.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wWOUTVal);
                textBox_WOUT.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wUQVal);
                textBox_UQ.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wUDVal);
                textBox_UD.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIA_MaxVal);
                textBox_IA_MAX.Text = strHex;

                strHex = string.Format("0x{0:X4}", m_wIB_MaxVal);
                textBox_IB_MAX.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIC_MaxVal);
                textBox_IC_MAX.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIA_ARefVal);
                textBox_IA_AREF.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIB_ARefVal);
                textBox_IB_AREF.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIC_ARefVal);
                textBox_IC_AREF.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wEmfVal);
                textBox_EMF.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wPwmReal);
                textBox_PWM_REAL.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wIQFDBVal);
                textBox_IQFDB.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wTimArrVal);
                textBox_tim_arr.Text = strHex;
                strHex = string.Format("0x{0:X4}", m_wSpdCtrl);
                textBox_StatusReg_SpdCtrl.Text = strHex;
        }

        /// <summary>
        /// e.Argument must hold a boxed int, or the cast throws InvalidCastException. m_byFaultCnt
        /// is reset here, and only the fault branch in the loop sets it again.
        /// </summary>
        private int PollDeviceStatus(object sender, DoWorkEventArgs e)
        {
            // The background poll loop. It runs until cancelled or until
            // communication fails. It returns -1 on cancel, 2 if the adapter mode cannot be set,
            // and 1 on a communication failure.
            int n = (int)e.Argument;
            int bStatus=0;
            m_byFaultCnt=0;

            DllDebuggerAPI.S_ByteArrayDef tS_ByteArrayDef;
            tS_ByteArrayDef = new DllDebuggerAPI.S_ByteArrayDef();
            // One 64-byte buffer serves both reads. The 36-byte status read fills bytes 0–35,
            // which the decoding below expects.
            tS_ByteArrayDef.byStatusBuf = new byte[64];
            
            byte byFuncType = (byte)DllDebuggerAPI.enFT_GPLB32_CFG_RW.enFT_GPLB32_CFG_READ;
            byte byOptType = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
            // Selects the read operation type once before the loop. If that call fails, the method
            // returns 2 without polling.
            bool bEnabled = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled == false) return 2;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            ClearStatusReg();
            while (true)
            {
                // Any exception inside a pass is caught and discarded, and the loop starts another
                // pass. Only the explicit return and the break below end it.
                try
                {
                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        // e.Cancel has just been set to true, so this always returns -1.
                        return e.Cancel ? -1 : 0;
                    }

                    UInt32 adwRegAdd = 64;
                    string devName;

                    // Uses the first serial in arrDeviceSN, or a fixed default name when the list
                    // is empty.
                    int count = arrDeviceSN.Count;
                    if (0 != count)
                        devName = arrDeviceSN.First();
                    else
                        devName = "Selmerel Device1";

                    // The device is read only while _sTotalStepCnt is positive. At zero the pass
                    // skips straight to decoding, re-decodes the buffer left by the last read, and
                    // bStatus keeps its previous value.
                    if (DllDebuggerAPI._sTotalStepCnt >0)
                    {
                        adwRegAdd = 2;
                        // Reads 2 bytes from address 2 into the shared buffer. m_wSpdCtrl is built
                        // big-endian, so bytes 0x01 and 0x2C give 0x012C (300). A nonzero status
                        // only skips this update, because the next read overwrites bStatus.
                        bStatus = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(devName, adwRegAdd, ref tS_ByteArrayDef, 2);
                        if (bStatus == 0)
                        {
                            m_wSpdCtrl = (UInt16)(tS_ByteArrayDef.byStatusBuf[0] <<8);
                            m_wSpdCtrl |= tS_ByteArrayDef.byStatusBuf[1];
                        }

                        adwRegAdd = 64;

                    int iCnt = 0;
                    // Makes up to three attempts. Each reads 36 bytes from address 64 and then
                    // queries the link status. A link status other than 1 leaves the loop at once,
                    // so a healthy link takes one attempt.
                    for (iCnt = 0; iCnt < 3; iCnt++)
                    {
                        bStatus = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(devName, adwRegAdd, ref tS_ByteArrayDef, 36);
                        if (bStatus != 0)
                        {
                            // RestoreReadThread sets _sTotalStepCnt back only if it was suspended.
                            // The break leaves just the retry loop, and the bStatus check below
                            // then ends polling.
                            this.RestoreReadThread();
                            MessageBox.Show("usb communication fail.");
                            bStatus = 1;
                            break;
                        }

                        m_byCommunicationStatus = 0;             //获取速度方向检测状态
                        t_S_PreReg.byRegisterNum = 2;
                        t_S_PreReg.adwRegVal[0] = 0x00;
                        t_S_PreReg.adwRegVal[1] = 0x01;
                        // GetCommStatusCmd sets m_byCommunicationStatus from the device's reply.
                        // It returns 2 if the operation type can't be selected.
                        bStatus = GetCommStatusCmd();
                        if (bStatus != 0)
                        {
                            this.RestoreReadThread();
                            MessageBox.Show("usb communication fail.");
                            bStatus = 1;
                            break;
                        }

                        if (m_byCommunicationStatus == 1)           //通讯卡住
                        {
                            // On the second attempt, a rescan is tried. If the link is still stuck
                            // after it, or on all three attempts, polling gives up with status 1.
                            if (iCnt == 1)
                            {
                                // ScanI2CAddrDevID returns 0 even when the link is stuck and shows
                                // its own message in that case. So the stuck state is checked
                                // separately just after.
                                bStatus = ScanI2CAddrDevID();
                                if (bStatus != 0)
                                {
                                    MessageBox.Show("usb communication fail.");
                                    bStatus = 1;
                                    break;
                                }

                                if (m_byCommunicationStatus == 1)           //通讯卡住
                                {
                                    bStatus = 1;
                                    break;
                                }
                            }
                        }
                        else
                          break;
                    }    
                    if (m_byCommunicationStatus == 1)           // still stuck after three attempts
                        bStatus = 1;

                    }

                    // On success i32Test becomes 1. On failure i32Test becomes 0 and the break
                    // leaves the while loop, so the method returns 1.
                    if (bStatus == 0)
                    {
                        bStatus = 0;
                        i32Test = 1;
                    }
                    else
                    {
                        bStatus = 1;
                        i32Test = 0;
                        break;
                    }
                    // Buffer layout: byte 0 is motor status, byte 1 is the fault code, and bytes
                    // 2–35 hold seventeen 16-bit big-endian words, each high byte first.
                    m_byMotorStatus = tS_ByteArrayDef.byStatusBuf[0];
                    m_byFaultStatus = tS_ByteArrayDef.byStatusBuf[1];
                    m_wRunningSpeed = tS_ByteArrayDef.byStatusBuf[4];
                    // Joins the high and low bytes. For example, 0x12 and 0x34 become 0x1234,
                    // which is 4660.
                    m_wRunningSpeed = (UInt16)((m_wRunningSpeed << 8) | tS_ByteArrayDef.byStatusBuf[5]);
                    // m_wOmega keeps the raw word. m_wRunningSpeed is replaced by the WaveFilter
                    // output, which the timer uses for speed and stop detection.
                    m_wOmega = m_wRunningSpeed;
                    m_wRunningSpeed =(UInt16)WaveFilter(m_wRunningSpeed);

                    m_wTheta = tS_ByteArrayDef.byStatusBuf[2];
                    m_wTheta = (UInt16)((m_wTheta << 8) | tS_ByteArrayDef.byStatusBuf[3]);

                    m_wUDCVal = tS_ByteArrayDef.byStatusBuf[6];
                    m_wUDCVal = (UInt16)((m_wUDCVal << 8) | tS_ByteArrayDef.byStatusBuf[7]);

                    m_wIPDPositionVal = tS_ByteArrayDef.byStatusBuf[8];
                    m_wIPDPositionVal = (UInt16)((m_wIPDPositionVal << 8) | tS_ByteArrayDef.byStatusBuf[9]);

                    m_wWOUTVal = tS_ByteArrayDef.byStatusBuf[10];
                    m_wWOUTVal = (UInt16)((m_wWOUTVal << 8) | tS_ByteArrayDef.byStatusBuf[11]);

                    m_wUQVal = tS_ByteArrayDef.byStatusBuf[12];
                    m_wUQVal = (UInt16)((m_wUQVal << 8) | tS_ByteArrayDef.byStatusBuf[13]);

                    m_wUDVal = tS_ByteArrayDef.byStatusBuf[14];
                    m_wUDVal = (UInt16)((m_wUDVal << 8) | tS_ByteArrayDef.byStatusBuf[15]);

                    m_wIA_MaxVal = tS_ByteArrayDef.byStatusBuf[16];
                    m_wIA_MaxVal = (UInt16)((m_wIA_MaxVal << 8) | tS_ByteArrayDef.byStatusBuf[17]);

                    m_wIB_MaxVal = tS_ByteArrayDef.byStatusBuf[18];
                    m_wIB_MaxVal = (UInt16)((m_wIB_MaxVal << 8) | tS_ByteArrayDef.byStatusBuf[19]);

                    m_wIC_MaxVal = tS_ByteArrayDef.byStatusBuf[20];
                    m_wIC_MaxVal = (UInt16)((m_wIC_MaxVal << 8) | tS_ByteArrayDef.byStatusBuf[21]);

                    m_wIA_ARefVal = tS_ByteArrayDef.byStatusBuf[22];
                    m_wIA_ARefVal = (UInt16)((m_wIA_ARefVal << 8) | tS_ByteArrayDef.byStatusBuf[23]);


                    m_wIB_ARefVal = tS_ByteArrayDef.byStatusBuf[24];
                    m_wIB_ARefVal = (UInt16)((m_wIB_ARefVal << 8) | tS_ByteArrayDef.byStatusBuf[25]);

                    m_wIC_ARefVal = tS_ByteArrayDef.byStatusBuf[26];
                    m_wIC_ARefVal = (UInt16)((m_wIC_ARefVal << 8) | tS_ByteArrayDef.byStatusBuf[27]);

                    m_wEmfVal = tS_ByteArrayDef.byStatusBuf[28];
                    m_wEmfVal = (UInt16)((m_wEmfVal << 8) | tS_ByteArrayDef.byStatusBuf[29]);

                    m_wPwmReal = tS_ByteArrayDef.byStatusBuf[30];
                    m_wPwmReal = (UInt16)((m_wPwmReal << 8) | tS_ByteArrayDef.byStatusBuf[31]);

                    m_wIQFDBVal = tS_ByteArrayDef.byStatusBuf[32];
                    m_wIQFDBVal = (UInt16)((m_wIQFDBVal << 8) | tS_ByteArrayDef.byStatusBuf[33]);

                    m_wTimArrVal = tS_ByteArrayDef.byStatusBuf[34];
                    m_wTimArrVal = (UInt16)((m_wTimArrVal << 8) | tS_ByteArrayDef.byStatusBuf[35]);

                    // After a fault has been seen, m_byFaultCnt stays 1 for the rest of this run,
                    // and a smoothed speed of zero sets bStatus to 1. A fault state in the same
                    // pass sets it back to 0, and the next device read also overwrites it. So this
                    // ends polling only on a pass that skips the reads.
                    if ((m_byFaultCnt == 1) && (m_wRunningSpeed == 0))
                    {
                        bStatus = 1;          //故障保护重启时，调试工具还是停机状态后，提示接口异常
                    }

                    if (m_byMotorStatus == 7)
                    {
                        bStatus = 0;          //故障保护重启时，调试工具判别为电机故障状态
                        // Fault codes 4 and 8 wait 800 ms, and every other fault code waits 5000
                        // ms. Thread.Sleep blocks the polling thread, so cancellation is noticed
                        // only after the wait.
                        if((m_byFaultStatus == 4)||(m_byFaultStatus == 8))
                        {                       //欠压需要马上重新测试
                            Thread.Sleep(800);
                        }
                        else
                        { 
                            Thread.Sleep(5000);
                        }
                        m_byFaultCnt = 1;
                    }
                }
                catch (Exception)
                {
                }
            }
             // Reached only through the break on failure, so the value returned here is 1.
             return bStatus;
        }


        /// <summary>
        /// Exponential smoothing with weight 0.2: the output is y0 + 0.2*(input − y0), rounded.
        /// m_Filter_y0 carries the previous output between calls. Example: y0 1000 and input 2000
        /// give 1200, then 1360 on the next call with the same input.
        /// </summary>
        private int WaveFilter(int input)
        {
            int Result = 0;

            int base_val = m_Filter_y0;

            double factor = 0.2;

            // An input of zero snaps the output to 0 when the previous output is below 100. So y0
            // 80 with input 0 gives 0, while y0 500 with input 0 gives 400.
            if ((input == 0) && (m_Filter_y0 < 100))
                Result = 0;
            else
            {
                double midval = factor * (input - base_val) + base_val;
                // Math.Round rounds .5 midpoints to even by default. A gap of 2 or less moves the
                // value by at most 0.4, so y0 1000 with input 1002 gives 1000.4, which rounds back
                // to 1000 and holds.
                Result = (int)Math.Round(midval, 0);
            }

            m_Filter_y0 = Result;
            return Result;

        }

        /// <summary>
        /// Handles the worker's completion. The branches test Error, then Cancelled, and only then
        /// Result, because RunWorkerCompletedEventArgs.Result throws if the run failed or was
        /// cancelled.
        /// </summary>
        public void CompleteWork(object sender, RunWorkerCompletedEventArgs e)
        {
            
            // The elapsed time is measured from dtBeginTime, which must be set when polling
            // starts.
            dtEndTime = DateTime.Now;
            TimeSpan ts = dtEndTime.Subtract(dtBeginTime);

            // Shows the span as "hh:mm:ss.ff", for example "00:01:23.45".
            string strElapsed = ts.ToString(@"hh\:mm\:ss\.ff");
            if (e.Error != null)
            {
                lblMessage.Content = "ERROR";
                flagEllipse.Fill = Brushes.Red;  //Assigned brush
                string msg = String.Format("An error occurred: {0}", e.Error.Message);
                MessageBox.Show(msg);
            }
            else if (e.Cancelled)
            {
                // A cancelled run marks the lamp blue, ends the lamp animation and rebuilds the
                // status bar.
                lblMessage.Content = "PAUSE";
                flagEllipse.Fill = Brushes.Blue;  //Assigned brush
                if (myStoryboard != null)
                {
                    this.myStoryboard.Remove(flagEllipse);
                    myStoryboard = null;
                }

                // Rebuilds six items in a fixed order: "Device:", state text, "Elaps Time:",
                // elapsed time, an Ellipse at item 4 and a message TextBlock at item 5. timer_Tick
                // casts items 4 and 5 to exactly these types.
                statusBar1.Items.Clear();

                TextBlock textBlock1 = new TextBlock();
                textBlock1.Text = "Device:";
                textBlock1.Width = 50;
                statusBar1.Items.Add(textBlock1);

                TextBlock textBlock2 = new TextBlock();
                textBlock2.Text = "Pause...";
                textBlock2.Width = 70;
                statusBar1.Items.Add(textBlock2);

                TextBlock textBlock3 = new TextBlock();
                textBlock3.Text = "Elaps Time:";
                textBlock3.Width = 80;
                statusBar1.Items.Add(textBlock3);

                TextBlock textBlock4 = new TextBlock();
                textBlock4.Text = strElapsed;
                textBlock4.Width = 80;
                statusBar1.Items.Add(textBlock4);

                Ellipse ellipse1 = new Ellipse();
                ellipse1.HorizontalAlignment = HorizontalAlignment.Right;
                ellipse1.VerticalAlignment = VerticalAlignment.Center;
                ellipse1.Width = 12;
                ellipse1.Height = 12;
                ellipse1.Fill = flagEllipse.Fill;
                da.AutoReverse = false;
                statusBar1.Items.Add(ellipse1);
                TextBlock textBlock5 = new TextBlock();
                textBlock5.Text = lblMessage.Content.ToString();

                statusBar1.Items.Add(textBlock5);
            }
            else
            {
                //stop的时候也会进入这个complete

                if (0 == (int)e.Result)
                {
                    // A result of 0 counts as success: green lamp, m_i32SuccCnt up by one and
                    // m_dwOkFailFlag 0. Any other int counts as failure, and a null Result would
                    // throw when unboxed.
                    da.AutoReverse = false;
                    Color color = Color.FromRgb(0, 255, 0);
                    SolidColorBrush brush;
                    brush = new System.Windows.Media.SolidColorBrush(color);

                    flagEllipse.Fill = brush;

                    m_i32SuccCnt++;
                    m_dwOkFailFlag = 0;
                    
                }
                else
                {
                    flagEllipse.Fill = Brushes.Red;  //Assigned brush
                    m_i32FailCnt++;
                    m_dwOkFailFlag = 1;
                }

                // Builds the same six-item layout as the pause case, with "Stop..." as the state
                // text.
                statusBar1.Items.Clear();

                TextBlock textBlock1 = new TextBlock();
                textBlock1.Text = "Device:";
                textBlock1.Width = 50;
                textBlock1.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                statusBar1.Items.Add(textBlock1);

                TextBlock textBlock2 = new TextBlock();
                textBlock2.Text = "Stop...";
                textBlock2.Width = 70;
                textBlock2.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                textBlock2.VerticalAlignment = VerticalAlignment.Stretch;
                statusBar1.Items.Add(textBlock2);

                TextBlock textBlock3 = new TextBlock();
                textBlock3.Text = "Elaps Time:";
                textBlock3.Width = 80;
                statusBar1.Items.Add(textBlock3);

                TextBlock textBlock4 = new TextBlock();
                textBlock4.Text = strElapsed;
                textBlock4.Width = 80;
                statusBar1.Items.Add(textBlock4);

                Ellipse ellipse1 = new Ellipse();
                ellipse1.HorizontalAlignment = HorizontalAlignment.Right;
                ellipse1.VerticalAlignment = VerticalAlignment.Center;
                ellipse1.Width = 12;
                ellipse1.Height = 12;
                ellipse1.Fill = flagEllipse.Fill;
                da.AutoReverse = false;
                statusBar1.Items.Add(ellipse1);

                TextBlock textBlock5 = new TextBlock();

                if ((int)e.Result == 0)
                {
                    textBlock5.Text = lblMessage.Content.ToString();
                }
                else
                {
                    textBlock5.Text = " ";
                }
                textBlock5.Width = 80;

                textBlock5.Text= lblMessage.Content.ToString();
            
                statusBar1.Items.Add(textBlock5);

                // Removes the lamp animation if one is still running. The status-LED storyboard is
                // then removed and cleared.
                if (myStoryboard != null)
                {
                    this.myStoryboard.Remove(flagEllipse);
                    myStoryboard = null;
                }
                //Remove applied animations
               this.myStaustStoryboard.Remove(StatusLed);
               myStaustStoryboard = null;
            }
        }

        /// <summary>
        /// Writes register 0x88 from the slave ID typed by the user. It returns the pass-through
        /// status, with both return paths giving the same value.
        /// </summary>
        private int WriteChipIDReg()
        {
            int bStatus = 0;
            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

             t_S_PreReg.byRegisterNum=1;

            string str =textBox_SlvID.Text;
            // Parses the text as hex. It throws FormatException on bad text and OverflowException
            // above 0xFF. A "0x" prefix such as "0x28" is accepted in base 16.
            byte I2CAddrVal = Convert.ToByte(str, 16);

            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = I2CAddrVal;
            byte I2CAddr = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            byte bySpecialReg = m_sMotorParamCfg.m_eSpecialRegCfg.byUvloDis;
            // The address is shifted left one bit and the low bit of byUvloDis is added. Example:
            // address 0x28 with byUvloDis 1 gives 0x50 + 1 = 0x51. An address of 0x80 or above
            // loses its top bit in the byte cast.
            t_S_PreReg.adwRegVal[1] = (byte)((I2CAddr << 1) +(bySpecialReg &1));
            t_S_PreReg.adwRegAdd[1] = 0x88;               //写特殊寄存器
            // Mirrors the value into slot 38, the slot btn_ReadID_Click fills from register 0x88
            // and passes to ShowChipIDInfo.
            m_byREfuseArr[38] = (byte)(t_S_PreReg.adwRegVal[1]);
            bStatus = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref t_S_PreReg);
            if (bStatus != 0)
                return bStatus;
    
            return bStatus;
        }

        /// <summary>
        /// Sends two register writes: the address typed in textBox_SetI2CAddr to register 0x36,
        /// then 0x05 to register 0x37. It returns 2 if the operation type can't be selected,
        /// otherwise the pass-through status.
        /// </summary>
        private int SetCurrentDevID()
        {
            int bStatus = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            t_S_PreReg.byRegisterNum = 2;
            t_S_PreReg.adwRegAdd[0] = 0x36;         //设置I2C地址
            string a = textBox_SetI2CAddr.Text;
            // Parsed as hex, so "0x28" and "28" both give 0x28, and bad text throws.
            byte I2CAddrVal = Convert.ToByte(a, 16);
            t_S_PreReg.adwRegVal[0] = I2CAddrVal;
            t_S_PreReg.adwRegAdd[1] = 0x37;
            t_S_PreReg.adwRegVal[1] = 0x05;

            byte byFuncType = 4;
            byte byOptType = 5;

            bool bEnabled = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled == false) return 2;

            bStatus = DllDebuggerAPI.DLL_FT8215CmdPassThrough(4, ref t_S_PreReg);
            if (bStatus != 0)
            {
                return bStatus;
            }

          return bStatus;
        }

        /// <summary>
        /// Queries the device and reads its reply from the same arrays passed by ref: slot 0
        /// becomes m_bySlaveId and slot 1 becomes m_byCommunicationStatus. Callers treat a status
        /// of 1 as a stuck link.
        /// </summary>
        private int GetCommStatusCmd()
        {
            int bStatus = 0;
            // Cleared first, so an early return leaves the status at 0 rather than a stale value.
            m_byCommunicationStatus = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            t_S_PreReg.byRegisterNum = 2;

            byte byFuncType = 4;
            byte byOptType = 5;
            bool bEnabled11 = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled11 == false) return 2;

            t_S_PreReg.adwRegVal[0] = 0x04;
            t_S_PreReg.adwRegVal[1] = 0x01;
            // Pass-through operation 3 with request values 0x04 and 0x01. The fields below are
            // read only after it succeeds.
            bStatus = DllDebuggerAPI.DLL_FT8215CmdPassThrough(3, ref t_S_PreReg);
            if (bStatus != 0)
            {
                return bStatus;
            }

            m_bySlaveId = (byte)(t_S_PreReg.adwRegVal[0]);
            m_byCommunicationStatus = (byte)t_S_PreReg.adwRegVal[1];

            return bStatus;
        }

        /// <summary>
        /// Runs GetCommStatusCmd and, when the link is not stuck, stores the returned slave ID in
        /// the config and shows it as two hex digits. So 0x28 shows as "0x28", a format
        /// SetCurrentDevID can parse back.
        /// </summary>
        private int GetCommStatus()
        {
            int bStatus = 0;
            m_byCommunicationStatus = 0;

            bStatus = GetCommStatusCmd();
            if (bStatus != 0)
            {
               return bStatus;
            }

            if (m_byCommunicationStatus == 0)
            {
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = (byte)(m_bySlaveId & 0xFF);
                string strHex = String.Format("0x{0:X2}", m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId);
                textBox_SetI2CAddr.Text = strHex;
            }
            return bStatus;
        }

        /// <summary>
        /// byVal is used as the operation type for this call. It then sends pass-through operation
        /// 4 with values 0x04 and 0, returning 2 if the type can't be selected, otherwise the
        /// pass-through status.
        /// </summary>
        private int SetVoltage55V(byte byVal)             //设置驱动电压为5.5V
        {
            int bStatus = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.byRegisterNum = 2;
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            byte byFuncType = byVal;
            byte byOptType = 5;
            bool bEnabled11 = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled11 == false) return 2;

            t_S_PreReg.adwRegVal[0] = 0x04;
            t_S_PreReg.adwRegVal[1] = 0;
            bStatus = DllDebuggerAPI.DLL_FT8215CmdPassThrough(4, ref t_S_PreReg);
            if (bStatus != 0)
            {
                return bStatus;
            }

            return bStatus;
        }

        /// <summary>
        /// Sends pass-through operation 3 with values 0x04 and 0x00 and keeps only the link status
        /// from the reply. It returns 0 even when the link is stuck, so callers must also check
        /// m_byCommunicationStatus.
        /// </summary>
        private int ScanI2CAddrDevID()
        {
            int bStatus = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.byRegisterNum = 2;
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            byte byFuncType = 4;
            byte byOptType = 5;

            bool bEnabled11 = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled11 == false) return 2;

            t_S_PreReg.adwRegVal[0] = 0x04;
            t_S_PreReg.adwRegVal[1] = 0x00;
            bStatus = DllDebuggerAPI.DLL_FT8215CmdPassThrough(3, ref t_S_PreReg);
            if (bStatus != 0)
            {
                return bStatus;
            }

            m_byCommunicationStatus = (byte)t_S_PreReg.adwRegVal[1];
            // A stuck link (status 1) raises a message box here. The return value still reports
            // success.
            if(m_byCommunicationStatus ==1)             //通讯卡住
            {
                MessageBox.Show("Communication fail, Are you sure to connect the target?");
                return bStatus;
            }

            return bStatus;
        }

        /// <summary>
        /// Sends pass-through operation 4 with an empty register set under operation type (5,5). On
        /// success both address boxes show "0xFF" and the debug and stop buttons are disabled.
        /// </summary>
        private void btn_WriteID_Click(object sender, RoutedEventArgs e)
        {
            int bStatus = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();
            t_S_PreReg.byRegisterNum = 1;
            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            byte byFuncType = 5;
            byte byOptType = 5;
            bool bEnabled = DllDebuggerAPI.DLL_GPLB32SetOptType(byFuncType, byOptType);
            if (bEnabled == false) return;

            m_byCommunicationStatus = 0;
            bStatus = DllDebuggerAPI.DLL_FT8215CmdPassThrough(4, ref t_S_PreReg);
            if (bStatus != 0)
            {
                // A failed call only sets the stuck flag. No message is shown.
                m_byCommunicationStatus = 1;
                return;
            }

            if (m_byCommunicationStatus == 1)             //通讯卡住
            {
                MessageBox.Show("Communication fail, Are you sure to connect the target?");
                return;
            }

            // 0xFF is formatted as "0xFF", the text later parsed by WriteChipIDReg and
            // SetCurrentDevID.
            byte bySlaveId = 0xFF;
            string strSlaveId = String.Format("0x{0:X2}", bySlaveId);
            textBox_SetI2CAddr.Text = strSlaveId;
            textBox_SlvID.Text = strSlaveId;
            InitAllBtnDisplay(false);
        }

        /// <summary>
        /// Pauses the poll loop's device reads, but only if _sTotalStepCnt is exactly 1.
        /// m_wMotorFlag records that this happened, so RestoreReadThread sets it back only in that
        /// case. The 20 ms pause comes before the caller talks to the device.
        /// </summary>
        private int SurspendReadThread()
        {
            if (DllDebuggerAPI._sTotalStepCnt == 1)
            {
                DllDebuggerAPI._sTotalStepCnt = 0;
                m_wMotorFlag = 1;
                Thread.Sleep(20);
            }
            return 0;
        }

        /// <summary>
        /// Undoes SurspendReadThread. If nothing was suspended, it changes nothing, so calling it
        /// extra times is harmless. It always returns 0.
        /// </summary>
        private int RestoreReadThread()
        {
            if (m_wMotorFlag != 0)
            {
                DllDebuggerAPI._sTotalStepCnt = 1;
                m_wMotorFlag = 0;
            }
            return 0;
        }

        #region chip ID
        /// <summary>
        /// Reads two chip-ID bytes with polling paused. Every return after SurspendReadThread calls
        /// RestoreReadThread, so polling resumes on each path.
        /// </summary>
        private void btn_ReadID_Click(object sender, RoutedEventArgs e)
        {
            int bStatus0, bStatus2 = 0;

            // Refuses to run while the button is disabled and shows a warning instead.
            if(btn_ReadID.IsEnabled==false)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return ;
            }

            SurspendReadThread();

            bStatus0 = 0;

            DllDebuggerAPI.S_PreReg t_S_PreReg;
            t_S_PreReg = new DllDebuggerAPI.S_PreReg();

            t_S_PreReg.adwRegAdd = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            t_S_PreReg.adwRegVal = new UInt32[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            // Fails on an adapter error, and also stops silently when the scan reports a stuck
            // link.
            bStatus2 = ScanI2CAddrDevID();

            if (bStatus2 != 0)
            {
                RestoreReadThread();
                MessageBox.Show("usb communication fail.");
                return;
            }
            if (m_byCommunicationStatus == 1)             //通讯卡住
            {
                RestoreReadThread();
                return;
            }

            // Reads register 0x1 under operation type 19. The value must be 2; any other value, or
            // a failed call, ends the method with no message.
            t_S_PreReg.byRegisterNum = 1;

            t_S_PreReg.adwRegAdd[0] = 0x1;
            t_S_PreReg.adwRegVal[0] = 0x00;
            byte xFuncType = 19;
            byte xOptType = 19;  //在寄存器原值设置及寄存器连续接口才有效果
            bool xEnabled = DllDebuggerAPI.DLL_GPLB32SetOptType(xFuncType, xOptType);

            bStatus0 = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref t_S_PreReg);

            if((bStatus0 != 0)|| ((byte)t_S_PreReg.adwRegVal[0] !=2))
            {
                RestoreReadThread();
                return;
            }

            // The check above means slot 39 always holds 2 when ShowChipIDInfo runs.
            m_byREfuseArr[39] = (byte)(t_S_PreReg.adwRegVal[0]);

            xFuncType = 19;
            xOptType = 19;  //在寄存器原值设置及寄存器连续接口才有效果
            xEnabled = DllDebuggerAPI.DLL_GPLB32SetOptType(xFuncType, xOptType);
            if (xEnabled == false)
            {
                RestoreReadThread();
                return;
            }

            t_S_PreReg.byRegisterNum = 1;

            // Reuses the same request, now reading register 0x88. Its value replaces slot 0 of the
            // reply.
            t_S_PreReg.adwRegAdd[0] = 0x88;

            bStatus0 = DllDebuggerAPI.DLL_FT8215CmdPassThrough(0, ref t_S_PreReg);

            if (bStatus0 != 0)
            {
                MessageBox.Show("usb communication fail.");
                RestoreReadThread();
                return;
            }

            uint temp;
            // byRegisterNum is 1, so only slot 38 is filled, with the 0x88 value.
            for (int i = 0; i < t_S_PreReg.byRegisterNum; i++)
            {

                temp = (byte)(t_S_PreReg.adwRegAdd[i]);
                temp = temp >> 1;
                m_byREfuseArr[38 + i] = (byte)(t_S_PreReg.adwRegVal[i]);
            }

            // Passes the 0x88 value and the value 2 read from register 0x1 to ShowChipIDInfo.
            ShowChipIDInfo(m_byREfuseArr[38], m_byREfuseArr[39]);
           // Re-enables the debug and stop buttons only if m_bFindDev is true.
           InitAllBtnDisplay(m_bFindDev);

            RestoreReadThread();
            return;
            
        }

        private int InitAllBtnDisplay(bool bParamEn)
        {
            //画面初始化操作
            btnDebug.IsEnabled = bParamEn;
            // Sets both buttons to the same state and always returns 0.
            btnStop.IsEnabled = bParamEn;
            return 0;
        }
        #endregion
    }
}
