/*
 * The code stops the motor through register writes, checks motor state before an operation, and
 * turns physical settings into register codes. StopMotorFlow selects the device and reads a status
 * byte up to three times. If the motor is running under I2C speed control, it asks the user, then
 * calls StopMotor and CancelBackWorker. StopMotor writes zero to registers 2 and 3, lets the read
 * thread refresh m_wRunningSpeed until it reaches zero, and returns 0 with that thread suspended.
 * CacluCurrenAndSpeedBase fills the voltage, current and speed bases, and the remaining helpers
 * map values to indexes through fixed tables.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private int ShowChipIDInfo(byte bySlaveId, byte byChipId)
        {
            // The raw id is shifted right by one bit before it is stored in the config, so 0x26
            // becomes 0x13.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = (byte)((bySlaveId >> 1) & 0xFF);
            ////slave id
            string strSlaveId = String.Format("0x{0:X2}", m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId);
            // The same formatted string, such as "0x13", goes into both the set-address box and
            // the slave id box.
            this.textBox_SetI2CAddr.Text = strSlaveId;
            this.textBox_SlvID.Text = strSlaveId;

            ////chip id
            if (0 != byChipId)
            {
                // A zero chip id leaves the chip id box showing whatever it held before.
                string strChipId = String.Format("0x{0:X2}", byChipId);
                this.textBox_SetChipID.Text = strChipId;
            }

            // Always returns 0.
            return 0;
        }

        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check compares the exact type, so only selection changes raised by the
            // TabControl itself rebuild the tab state. SelectionChanged events bubbling up from a
            // nested ListBox or ComboBox carry a different Source.
            if (e.Source.GetType() == typeof(TabControl))
            {
                int nIdx = this.tabControl1.SelectedIndex;
                // SelectedIndex is cast to byte; only index 4 gets special treatment in
                // InitTabControl.
                InitTabControl((byte)nIdx);
            }
            else
            {
                // Marking the bubbled event handled stops it from travelling further up the tree.
                e.Handled = true;
            }
        }

        /// <summary>
        /// TabControl有多个子控件（包括按钮），TabControl.SelectedIndex很容易误取到其他子控件的索引
        /// </summary>
        private int InitTabControl(byte byTabIndex)
        {
            // Every call first restores the default state, so leaving tab 4 makes the debug and
            // stop buttons visible again and re-enables the id controls.
            this.btnDebug.Visibility = System.Windows.Visibility.Visible;
            this.btnStop.Visibility = System.Windows.Visibility.Visible;
            this.textBox_SlvID.IsEnabled = true;
            this.textBox_UID1.IsEnabled = true;
            // On every tab except 4, the write button copies the read button's enabled state.
            this.btn_WriteID.IsEnabled = this.btn_ReadID.IsEnabled;
            // m_byTabIndex ends up 0 for every tab except 4.
            m_byTabIndex = 0;


            if (byTabIndex == 4)
            {
                // Tab 4 hides the debug and stop buttons and locks the slave id, UID and write
                // controls.
                this.btnDebug.Visibility = System.Windows.Visibility.Hidden;
                this.btnStop.Visibility = System.Windows.Visibility.Hidden;
                this.textBox_SlvID.IsEnabled = false;
                this.textBox_UID1.IsEnabled = false;
                this.btn_WriteID.IsEnabled = false;
                m_byTabIndex = 4;
            }

            // Always returns 0.
            return 0;
        }

        //stop motor
        private int StopMotor()
        {
            int nRet = 0;
            DllDebuggerAPI.S_PreReg sPreReg;
            bool bRet = false;
            byte byAccType;
            byte byFormatCnt;

            // When the monitored speed is already zero, nothing is written and 0 is returned.
            if (m_wRunningSpeed != 0)
            {
                sPreReg = new DllDebuggerAPI.S_PreReg();
                sPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
                sPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
                // Only the first two entries of the MAX_I2C_SEQ_NUM-sized arrays are used:
                // register 2 and then register 3, both set to 0.
                sPreReg.byRegisterNum = 2;
                //清 cur_spd = 0
                sPreReg.adwRegAdd[0] = 2;
                sPreReg.adwRegVal[0] = 0;
                //设置 target_spd = 0
                sPreReg.adwRegAdd[1] = 3;
                sPreReg.adwRegVal[1] = 0;

                byFormatCnt = 1;
                byAccType = (byte)DllDebuggerAPI.enFT_GPLB32_CMD.enFT_GPLB32_BIIC_CMD;
                // The operation type is set before the pass-through. If that fails, 2 is returned
                // before the read thread is touched.
                bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byFormatCnt, byAccType);
                if (!bRet)
                {
                    nRet = 2;
                    return nRet;
                }
                // The read thread is suspended only around the pass-through write. Both the error
                // path and the success path restore it afterwards.
                SurspendReadThread();
                nRet = DllDebuggerAPI.DLL_FT8215CmdPassThrough(byFormatCnt, ref sPreReg);
                if (nRet != 0)
                {
                    RestoreReadThread();
                    return nRet;
                }
                RestoreReadThread();

                // The monitored speed must be updated by the read thread, which is restored above;
                // the loop waits up to 250 polls of 20 ms (about 5 s) for zero speed, then returns 1
                // with the read thread left as restored above.
                int nWaitCnt = 0;
                while (m_wRunningSpeed != 0)
                {
                    System.Threading.Thread.Sleep(20);
                    if (m_wRunningSpeed == 0)
                    {
                        // When zero speed is seen, the thread is suspended at once and a 150 ms
                        // pause follows before leaving the loop.
                        SurspendReadThread();
                        System.Threading.Thread.Sleep(150);
                        break;
                    }
                    if (++nWaitCnt >= 250)
                        return (int)E_MstrRetTyp.E_RET_FAIL;
                }

                System.Threading.Thread.Sleep(50);
                // If the speed already reads zero at the loop check, the loop body is skipped and
                // this is the only suspension. Otherwise it repeats the one made inside the loop.
                // Either way, the thread is suspended when the method returns 0.
                SurspendReadThread();
            }

            return nRet;
        }


        //stop motor flow
        private int StopMotorFlow()
        {
            int nRet = 0;
            DllDebuggerAPI.S_ByteArrayDef sGetBuf = new DllDebuggerAPI.S_ByteArrayDef();
            const byte byPageDataNumMin = 64;
            // The status buffer holds 64 bytes, but only byStatusBuf[0] is read later, as the
            // motor status.
            sGetBuf.byStatusBuf = new byte[byPageDataNumMin];
            byte byDataLen;
            byte byCmdTimes;
            const byte byI2cSlA = 0x13;
            const byte byI2cActionType = 0x04;
            byDataLen = 0x01;
            UInt32 dwOutBuflen = byPageDataNumMin;
            string strSn;
            byCmdTimes = 0;
            const byte byMaxReadTimes = 3;

            // A failed device selection returns its code before any I2C traffic.
            nRet = SetCurrentDevID();
            if (nRet != 0)
                return nRet;

            DllDebuggerAPI.DLL_GPLB32SetOptType(byI2cActionType, byI2cSlA);

            // The serial number comes from the first entry of m_DevList. ElementAt throws if the
            // list is empty.
            strSn = m_DevList.ElementAt(0).m_strDevSN;

            // Up to three status reads; on the second pass with communication status 1, the I2C
            // address is rescanned, and a status of 1 after the scan, or on all three reads, ends
            // the flow with 1.
            for (byCmdTimes = 0; byCmdTimes < byMaxReadTimes; byCmdTimes++)
            {
                // This return value is overwritten on the next line. The outcome of each read is
                // judged by GetCommStatus and m_byCommunicationStatus.
                nRet = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID((strSn), dwOutBuflen, ref sGetBuf, byDataLen);
                nRet = GetCommStatus();
                if (nRet != 0)
                {
                    // A nonzero GetCommStatus result is shown as a USB failure and returned at
                    // once, without retrying.
                    MessageBox.Show("usb communication fail.");
                    return nRet;
                }
                else
                {
                    // A communication status of 1 means retry. Any other value means the read
                    // succeeded and the loop stops.
                    if (m_byCommunicationStatus == 1)
                    {
                        if (byCmdTimes == 1)
                        {
                            nRet = ScanI2CAddrDevID();
                            if (nRet != 0)
                            {
                                MessageBox.Show("usb communication fail.");
                                return nRet;
                            }
                            if (m_byCommunicationStatus == 1)
                            {
                                return (int)E_MstrRetTyp.E_RET_FAIL;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            if (m_byCommunicationStatus == 1)
                return (int)E_MstrRetTyp.E_RET_FAIL;

            // Status values 0, 7 and 8 count as stopped, so the flow succeeds without writing
            // anything.
            m_byMotorStatus = sGetBuf.byStatusBuf[0];
            byCmdTimes = 0;
            if ((m_byMotorStatus == 0) || (m_byMotorStatus == 7) || (m_byMotorStatus == 8))
            {
                nRet = 0;
            }
            else if (m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd != SpdCtrlM_I2C)
            {
                // A running motor whose speed is not controlled over I2C is left alone. The user
                // is told to stop it, and 1 is returned.
                MessageBox.Show("Please stop motor first and try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return (int)E_MstrRetTyp.E_RET_FAIL;
            }
            else
            {
                // The on/off test skips the confirmation dialog, so it stops the motor without
                // asking.
                if (m_eBtnOptType != E_BtnOptType.eBtn_OPT_ON_OFF_TEST)
                {
                    MessageBoxResult msgBoxRet = MessageBox.Show("Do you want to execute this operation? It will stop motor if you do", "Warning",
                        MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                    if (msgBoxRet == MessageBoxResult.Cancel)
                    {
                        // A cancel returns 1, so callers stop as they do on a failed stop.
                        return (int)E_MstrRetTyp.E_RET_FAIL;
                    }
                }
                nRet = 0;
                nRet = StopMotor();
                if (nRet != 0)
                {
                    return nRet;
                }
                // The background worker is cancelled only after StopMotor succeeds, and a 20 ms
                // pause follows.
                CancelBackWorker();
                System.Threading.Thread.Sleep(20);
            }

            // Both success paths return 0.
            return nRet;
        }

        //q15 value
        private uint GetQFamatVal(double fVal, UInt16 wFormatCnt)
        {
            // The value is scaled by 2^n for n fractional bits, and the cast truncates it. For
            // example, 0.5 with format 12 gives 2048. Format 15 multiplies by 32767, so 1.0 gives
            // 32767. Format 16 always returns 0xFFFF whatever the value is. Any other format count
            // returns 0.
            uint dwVal = 0;

            switch (wFormatCnt)
            {
                case 10:
                    dwVal = (uint)(fVal * 1024);
                    break;

                case 11:
                    dwVal = (uint)(fVal * 2048);
                    break;

                case 12:
                    dwVal = (uint)(fVal * 4096);
                    break;

                case 13:
                    dwVal = (uint)(fVal * 8192);
                    break;

                case 15:
                    dwVal = (uint)(fVal * 32767);
                    break;

                case 16:
                    dwVal = 0xFFFF;
                    break;
            }

            return dwVal;
        }

        private UInt32 GetIValue(float fCurr_Value)
        {
            float fValue = (fCurr_Value * m_fHW_RSHUNT * m_fHW_AMPGAIN) / m_fHW_ADC_REF;
            return GetQFamatVal(fValue, 15);
        }

        /// <summary>
        /// get voltage of ADC reference
        /// </summary>
        /// <param name="byAdcIndex"></param>
        /// <returns></returns>
        private float GetAdcRefVoltage(byte byAdcIndex)
        {
            // Indexes 0 to 3 give 4.5, 5.0, 3.0 and 4.0 V. Any other index falls back to 4.5, the
            // same as index 0.
            float ret = 4.5f;

            switch (byAdcIndex)
            {
                case 0:
                    ret = 4.5f;
                    break;
                case 1:
                    ret = 5.0f;
                    break;
                case 2:
                    ret = 3.0f;
                    break;
                case 3:
                    ret = 4.0f;
                    break;
                default:
                    break;
            }
            return ret;
        }

        private float GetAmpGain(byte byApmIndex)
        {
            // Indexes 0 to 3 give gains of 4, 6, 8 and 12. Any other index gives 2, a gain that no
            // index selects.
            float ret = 2;

            switch (byApmIndex)
            {
                case 0:
                    ret = 4;
                    break;
                case 1:
                    ret = 6;
                    break;
                case 2:
                    ret = 8;
                    break;
                case 3:
                    ret = 12;
                    break;
                default:
                    break;
            }
            return ret;
        }

        private UInt16 GetFreqBaseIdx(UInt16 wFreqBase)
        {
            // The sixteen supported frequencies, 100 to 4000, map to indexes 0 to 15 in ascending
            // order. An unmatched frequency gives 11, the same as 1600.
            UInt16 wFreqBaseIdx = 11;

            switch (wFreqBase)
            {
                case 100:
                    wFreqBaseIdx = 0;
                    break;
                case 160:
                    wFreqBaseIdx = 1;
                    break;
                case 200:
                    wFreqBaseIdx = 2;
                    break;
                case 250:
                    wFreqBaseIdx = 3;
                    break;
                case 320:
                    wFreqBaseIdx = 4;
                    break;
                case 400:
                    wFreqBaseIdx = 5;
                    break;
                case 500:
                    wFreqBaseIdx = 6;
                    break;
                case 640:
                    wFreqBaseIdx = 7;
                    break;
                case 800:
                    wFreqBaseIdx = 8;
                    break;
                case 1000:
                    wFreqBaseIdx = 9;
                    break;
                case 1280:
                    wFreqBaseIdx = 10;
                    break;
                case 1600:
                    wFreqBaseIdx = 11;
                    break;
                case 2000:
                    wFreqBaseIdx = 12;
                    break;
                case 2560:
                    wFreqBaseIdx = 13;
                    break;
                case 3200:
                    wFreqBaseIdx = 14;
                    break;
                case 4000:
                    wFreqBaseIdx = 15;
                    break;
                default:
                    break;
            }

            return wFreqBaseIdx;
        }

        //caculate current and speed base
        private int CacluCurrenAndSpeedBase()
        {
            byte byVRef = m_sMotorParamCfg.m_sExtendCfg.byVRefSel;
            float fAdcRef = this.GetAdcRefVoltage(byVRef);
            // The voltage base is the reference times 10 divided by about √3. For example, index 1
            // (5.0 V) gives 50 / 1.732 = 28.87.
            float fBaseVoltage = (float)((fAdcRef * 10.0f) / 1.732);
            m_fMotorVoltageBase = fBaseVoltage;
            
            byte byFanDaBeiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;
            float fFanDABeiShu = this.GetAmpGain(byFanDaBeiShu);

            float fCaiYangDiZuVal = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu;
            // The current base is the reference divided by the gain and by the sampling resistor.
            // For example, 4.5 / 4 / 0.1 gives 11.25. A zero resistor gives infinity.
            float fBaseCurrent = fAdcRef / fFanDABeiShu / fCaiYangDiZuVal;
            m_fMotorCurrentBase = fBaseCurrent;

            // UInt16.Parse throws on text that is not a number or lies outside 0 to 65535. By then
            // the voltage and current bases have already been stored, but the speed base has not.
            m_sMotorParamCfg.m_sFocParamCfg.wFreqBase = UInt16.Parse(this.txtBlock_BaseFreq.Text);
            UInt16 wBaseFreq = m_sMotorParamCfg.m_sFocParamCfg.wFreqBase;
            byte byJiDuiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu;
            // Float arithmetic keeps the fraction, e.g. 60 * 1000 / 4 = 15000 rpm and 60 * 1000 / 7
            // = 8571.43 rpm. Zero pole pairs gives infinity rather than an exception.
            float fBaseSpeed = (60.0f * wBaseFreq) / byJiDuiShu;
            m_fMotorSpeedBase = fBaseSpeed;


            // Always returns 0 when the parse succeeds.
            return 0;
        }

        /// <summary>
        /// LEAD ANGLE change byte format
        /// </summary>
        /// <param name="fLeadAngle"></param>
        private byte GetLeadAnglebyValue(float fLeadAngle)
        {
            // Each test is an exact float equality against a literal, so only those exact values
            // match. For example, 2.8F matches no case, and any unmatched angle gives 7.
            byte byIdxAngle = 0;
            if (fLeadAngle == 0.0F)
            {
                byIdxAngle = 0;
            }
            else if (fLeadAngle == 2.82F)
            {
                byIdxAngle = 1;
            }
            else if (fLeadAngle == 5.64F)
            {
                byIdxAngle = 2;
            }
            else if (fLeadAngle == 8.47F)
            {
                byIdxAngle = 3;
            }
            else if (fLeadAngle == 11.3F)
            {
                byIdxAngle = 4;
            }
            else if (fLeadAngle == 14.1F)
            {
                byIdxAngle = 5;
            }
            else if (fLeadAngle == 16.9F)
            {
                byIdxAngle = 6;
            }
            else
            {
                byIdxAngle = 7;
            }

            return byIdxAngle;
        }

        private byte GetRevBrakeSpeed(byte byRevBrakeSpeed)
        {
            // The speeds 240 down to 10 map to 0 to 7. An unmatched value gives 0, the same code
            // as 240.
            byte byRevBrakeSpd = 0;

            switch (byRevBrakeSpeed)
            {
                case 240:
                    byRevBrakeSpd = 0;
                    break;
                case 200:
                    byRevBrakeSpd = 1;
                    break;
                case 160:
                    byRevBrakeSpd = 2;
                    break;
                case 120:
                    byRevBrakeSpd = 3;
                    break;
                case 80:
                    byRevBrakeSpd = 4;
                    break;
                case 40:
                    byRevBrakeSpd = 5;
                    break;
                case 20:
                    byRevBrakeSpd = 6;
                    break;
                case 10:
                    byRevBrakeSpd = 7;
                    break;
                default:
                    break;
            }

            return byRevBrakeSpd;
        }

        private byte GetStaticSpeed(byte byIsdStaTime)
        {
            // The times 28 down to 1 map to 0 to 7. An unmatched value gives 0, the same code as
            // 28.
            byte byStaticSpd = 0;

            switch (byIsdStaTime)
            {
                case 28:
                    byStaticSpd = 0;
                    break;
                case 24:
                    byStaticSpd = 1;
                    break;
                case 20:
                    byStaticSpd = 2;
                    break;
                case 16:
                    byStaticSpd = 3;
                    break;
                case 8:
                    byStaticSpd = 4;
                    break;
                case 4:
                    byStaticSpd = 5;
                    break;
                case 2:
                    byStaticSpd = 6;
                    break;
                case 1:
                    byStaticSpd = 7;
                    break;
                default:
                    break;
            }

            return byStaticSpd;
        }

        private byte GetFocEFreqMinVal(float fFocEFreqMin)
        {
            // Steps of 0.2, e.g. 3.0 gives 15. Rounded, since the division in double can fall just
            // below the whole number; values above 51 overflow the byte.
            return (byte)Math.Round(fFocEFreqMin / 0.2);
        }

        /// <summary>
        /// LOCK EMF change byte format
        /// </summary>
        /// <param name="fLockEmf"></param>
        private byte GetLockEmfVal(float fLockEmf)
        {
            // The halving sequence 16 down to 0.25 maps to 0 to 7 by exact equality. Any other
            // value, including 0.125, gives 7.
            byte byIdxLockemf = 0;
            if (fLockEmf == 16.0F)
            {
                byIdxLockemf = 0;
            }
            else if (fLockEmf == 8.0F)
            {
                byIdxLockemf = 1;
            }
            else if (fLockEmf == 4.0F)
            {
                byIdxLockemf = 2;
            }
            else if (fLockEmf == 2.0F)
            {
                byIdxLockemf = 3;
            }
            else if (fLockEmf == 1.0F)
            {
                byIdxLockemf = 4;
            }
            else if (fLockEmf == 0.5F)
            {
                byIdxLockemf = 5;
            }
            else if (fLockEmf == 0.25F)
            {
                byIdxLockemf = 6;
            }
            else
            {
                byIdxLockemf = 7;
            }

            return byIdxLockemf;
        }

    }
}
