/*
 * Builds an efuse bin file from a preset register table, turns slider and combo box changes into
 * fields of m_sMotorParamCfg, and tracks downloader devices through window messages.
 * btn_Generate_Click fills a bit buffer with register bits, a CRC and ECC, then writes the file
 * and reads an I2C address back out of that buffer. Each curve slider sets its config field, shows
 * a scaled value through HandleTxtBlkCurveDisplay and redraws the curve. WndProc is hooked in
 * win_SourceInitialized; on a device-change message it sets i32DevChangeFlag and then calls
 * EnumDevice, which reads that flag to decide between adding and removing devices. EnumDevice
 * keeps arrDeviceSN, arrPortMapInfo and m_DevList in step, calling PluginUSBDevice for new devices
 * and PulloutUSBDevice for removed ones.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Generates the bin file in these steps: name it, create it, load 32 register bytes, CRC
        /// them, place the CRC bits, add ECC, copy block 1 to block 2, chain a CRC over both
        /// blocks, write the file, and show the I2C address. Any failure before the write returns
        /// early, so the timer is not started.
        /// </summary>
        private void btn_Generate_Click(object sender, RoutedEventArgs e)
        {
            // byFileType is fixed at 0x07, so the path branch below always runs.
            byte byFileType = 0x07;
            // The timestamp is date digits, an underscore, then time digits to the second, so two
            // clicks within the same second produce the same name.
            string strCurDateTime = string.Format("{0:yyyyMMdd_HHmmss}", DateTime.Now);

            if (byFileType == 0x07)
            {
                strCurDateTime = Environment.CurrentDirectory + "\\UserConfigFile\\FT8215_" + strCurDateTime + ".bin";
            }

            // m_strWriteBinFile is the path that WriteEfuse2Bin writes to further down.
            m_strWriteBinFile = strCurDateTime;

            textBox_CodeFile.Text = m_strWriteBinFile;

            byte byGenCodeMode = 0;

            int nReturnValue = 0;

            // A non-zero result stops here, before the register table or the bit buffers are
            // touched.
            nReturnValue = this.CreateDebugOrDwnFile(byGenCodeMode);
            if (nReturnValue != 0)
            {
                MessageBox.Show("create bin file failed..");
                return;
            }

            int i;

            sPreReg.byRegisterNum = 34;

            byte I2CBytes = 32;

            // Reads adwRegVal[3] through adwRegVal[34] (i + 3 for i from 0 to 31). Each value is
            // cast to byte, so only its low 8 bits are kept.
            for (i = 0; i < I2CBytes; i++)
            {
                m_byEfuseArr[i] = (byte)sPreReg.adwRegVal[i + 3];
            }

            ushort wCRCRet = 0;
            ushort wDefaultCRC = CRC_SEED;

            // CRC over the 32 register bytes, seeded with CRC_SEED.
            wCRCRet = crc16(m_byEfuseArr, 0, I2CBytes, wDefaultCRC);

            byte wEfuseBlk1Start = 128;
            ushort wI2CRegBitStAdd = 352; // >> 7 = 2

            // Runs before the CRC loop below. m_byWEfuseBitArr holds one bit per element, and the
            // loop writes into that same buffer.
            ConvertRegByte2MtpBitBuf(I2CBytes, sPreReg);

            // Places the 16 CRC bits at elements 480 to 495 (128 + 352 + i), least significant bit
            // first. For example, a CRC of 0x0003 sets elements 480 and 481 to 1 and leaves 482 to
            // 495 at 0.
            for (i = 0; i < 16; i++)
            {
                m_byWEfuseBitArr[wEfuseBlk1Start + wI2CRegBitStAdd + i] = (byte)((wCRCRet >> i) & 0x01);
            }

            ushort wBlockLen = 374;
            // ECC is computed after the CRC bits are placed, so it covers them.
            calcECC(m_byWEfuseBitArr, wBlockLen);
            ushort wBits4ECCCRC = 0;
            // First CRC covers the 374 bit elements 128 to 501 of block 1.
            wBits4ECCCRC = crc16(m_byWEfuseBitArr, wEfuseBlk1Start, wBlockLen, wDefaultCRC);

            ushort wEfuseBlk2Start = 640;
            // Copies 384 elements, 128 to 511, into 640 to 1023. This is 10 more elements than
            // either CRC covers.
            for (i = 0; i < 384; i++)
            {
                m_byWEfuseBitArr[wEfuseBlk2Start + i] = m_byWEfuseBitArr[wEfuseBlk1Start + i];
            }
            // Seeded with block 1's CRC, so the final value depends on both copies. It becomes the
            // CRC shown in label_SrcCrc.
            wBits4ECCCRC = crc16(m_byWEfuseBitArr, wEfuseBlk2Start, wBlockLen, wBits4ECCCRC);

            wCRCRet = wBits4ECCCRC;

            string strNewCRC = string.Format("0x{0:X4}", wCRCRet);
            string strSrcText = textBox_CodeFile.Text;
            // textBox_CodeFile was just set to the non-empty path, so the label is updated here.
            if (strSrcText.Length > 0)
                label_SrcCrc.Content = strNewCRC;

            bool bWriteFlag = true;
            // bWriteFlag is passed as true. A non-zero result leaves the I2C address label
            // unchanged and the timer stopped.
            nReturnValue = WriteEfuse2Bin(bWriteFlag, m_byWEfuseBitArr, m_strWriteBinFile);

            if (nReturnValue != 0)
            {
                return;
            }

            byte preRegI2CBufStaAdd = wEfuseBlk1Start;
            // Packs elements 129 to 135 into bits 1 to 7 of a byte. Element 128 is ignored, so bit
            // 0 is always 0, and the shift below returns the 7-bit value. For example, if only
            // element 129 is 1, i2cAddW is 2 and the label shows 0x01.
            byte i2cAddW = (byte)(((m_byWEfuseBitArr[preRegI2CBufStaAdd + 7] << 7) + (m_byWEfuseBitArr[preRegI2CBufStaAdd + 6] << 6) + (m_byWEfuseBitArr[preRegI2CBufStaAdd + 5] << 5) + (m_byWEfuseBitArr[preRegI2CBufStaAdd + 4] << 4) +
                                 (m_byWEfuseBitArr[preRegI2CBufStaAdd + 3] << 3) + (m_byWEfuseBitArr[preRegI2CBufStaAdd + 2] << 2) + (m_byWEfuseBitArr[preRegI2CBufStaAdd + 1] << 1))); //1st bit of every byte
            strNewCRC = string.Format("0x{0:X2}", i2cAddW >> 1);
            label_Bin_I2CAddr.Content = strNewCRC;

            // Reached only after the file write succeeds.
            Downloadtimer.Start();
            m_byWriteBufSrcMode = 1;

        }

        private void textBox_FailedCnt_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void textBox_PassedCnt_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The double slider value is truncated to ushort before scaling.
        /// </summary>
        private void slider_WOutMax_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wTargetSpdMax = (ushort)slider_WOutMax.Value;

            HandleWOutMaxDisplay(wTargetSpdMax);
        }

        /// <summary>
        /// Multiplies the slider value by Factor and shows three decimals. For example, 10 gives
        /// 7.937. Always returns 0.
        /// </summary>
        private int HandleWOutMaxDisplay(ushort wWOutMaxVal)
        {
            double Factor = 0.7936507936507936;
            double wdecimalNum = Factor * wWOutMaxVal;
            textBlock_WOutMax.Text = String.Format("{0:F3}", wdecimalNum);

            return 0;
        }

        private void slider_YMaxSel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The truncated value is stored as byte, and the curve is redrawn from the updated
            // config.
            ushort wData = (ushort)slider_YMaxSel.Value;

            /*
            Y_max select b00: 20%PWMMAX, b01: 40%PWMMAX, b10: 70%PWMMAX, b11: 100%PWMMAX
            */

            m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel = (byte)wData;

            HandleCtrlModeCurveShow();
        }

        private void slider_XON0_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_XON0.Value;

            /*
            XON_0: Pseudo Low Speed Start Threshold
            % of max speed < (X_ON_0*2% + 5%) , motor stop
            % of max speed > (X_ON_0*2% + 6%) , pseudo low speed start
            Suggestion: (X_ON_0*2% + 5%) ≤ 25%
            */
            m_sMotorParamCfg.m_sTargetSpdCurve.byXON0 = (byte)wData;

            // Displayed value is slider × 25 / 32. For example, 16 shows 12.500.
            HandleTxtBlkCurveDisplay(textBlock_XON0, wData, 25, 32);
        }

        private void slider_XON_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_XON.Value;

            /*
            X_ON: low speed end threshold
            % of max speed < (X_ON*2% + 5%), motor operate with low speed start threshold.
            % of max speed < (X_ON*2% + 5%), motor operate with PWM
            Suggestion: X_ON ≥ X_ON_0 and (X_ON*2% + 5%) ≤ 50%
            */

            m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON = (byte)wData;

            // Displayed value is slider × 50 / 64. For example, 32 shows 25.000.
            HandleTxtBlkCurveDisplay(textBlock_XON, wData, 50, 64);
        }

        private void slider_YON_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_YON.Value;

            /*
            Y_ON: Start point of Y-axis
            Pwm_Xon = (Y_ON + 1)*0.78125%*Pwm_max_in_speed_ctrl_mode
            Suggestion: (Y_ON + 1)*0.78125% ≤ 1/3, ie. Y_ON ≤ 39
            */
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON = (byte)wData;

            // The Y sliders scale by 100 / 127. For example, 127 shows 100.000 and 39 shows
            // 30.709.
            HandleTxtBlkCurveDisplay(textBlock_YON, wData, 100, 127);
        }

        private void slider_Y25_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_Y25.Value;

            /*
            Y_25: Point1 of Y-axis
            PWM % of max speed = (Y_25 + 1) * 0.78125%
            Suggestion: % of max speed of Point0 < % of max speed of Point1 < 1/3, ie. Y_25 < 39
            */
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_25 = (byte)wData;

            HandleTxtBlkCurveDisplay(textBlock_Y25, wData, 100, 127);
        }

        private void slider_Y50_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_Y50.Value;

            /*
            Y_50: Point2 of Y-axis
            PWM % of max speed = (Y_50 + 1) * 0.78125%
            Suggestion: % of max speed of Point1 ≤ % of max speed of Point2 < 2/3, ie. Y_50 < 79
            */
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_50 = (byte)wData;

            HandleTxtBlkCurveDisplay(textBlock_Y50, wData, 100, 127);
        }

        private void slider_Y75_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ushort wData = (ushort)slider_Y75.Value;

            /*
            Y_75: Point3 of Y-axis
            PWM % of max speed = (Y_75 + 1) * 0.78125%
            Suggestion: % of max speed of Point2 ≤ % of max speed of Point3
            */
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_75 = (byte)wData;

            HandleTxtBlkCurveDisplay(textBlock_Y75, wData, 100, 127);
        }

        /// <summary>
        /// Shows wSliderVal × wFactor1 / wFactor2 in txbBlk, then redraws the curve. Every curve
        /// slider therefore updates both its label and the drawing through this method. Always
        /// returns 0.
        /// </summary>
        private int HandleTxtBlkCurveDisplay(TextBlock txbBlk, ushort wSliderVal, ushort wFactor1, ushort wFactor2)
        {
            float fDivisor = wFactor2;
            // fDivisor is a float, so this is float division. 25 / 32 gives 0.78125, where integer
            // division would give 0.
            float fScale = wFactor1 / fDivisor;
            float fdecimalNum = fScale * wSliderVal;

            txbBlk.Text = String.Format("{0:F3}", fdecimalNum);

            HandleCtrlModeCurveShow();

            return 0;
        }

        private void comboBox_FanDaBeiShu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is cast straight to byte. An index of -1 (no selection) becomes 255 in
            // the default unchecked context. The same cast is used by the other combo box handlers
            // here.
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = (byte)comboBox_FanDaBeiShu.SelectedIndex;
        }

        private void comboBox_SMPMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 2 is stored as 3; every other index, including 3, is stored unchanged.
            byte wData = (byte)comboBox_SMPMode.SelectedIndex;
            /*
            000: Sample 10KHz and PWM 16KHz
            001: Sample 20KHz and PWM 20KHz
            010: Sample 16KHz and PWM 32KHz
            011: Sample 10KHz and PWM 20KHz
            110: Sample 20KHz and PWM 40KHz
            */
            if(wData == 2)
                m_sMotorParamCfg.m_sFocParamCfg.bySMPMode = (byte)(wData + 1);
            else
                m_sMotorParamCfg.m_sFocParamCfg.bySMPMode = wData;
        }

        private void comboBox_ContrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the mode first, because HandleCurveCfgSpeedDisplay is passed the stored
            // value.
            m_sMotorParamCfg.m_sStartCfg.byControlMode = (byte)comboBox_ContrlMode.SelectedIndex;

            byte byControlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;

            HandleCurveCfgSpeedDisplay(byControlMode);
        }

        private void comboBox_RPDAlign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the combo box index as byRpdAlignEn, then updates the align display from that
            // stored value.
            m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn = (byte)comboBox_RPDAlign.SelectedIndex;

            HandleAlignDisplay(m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn);
        }

        private void comboBox_FaultRestoreTimes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = (byte)comboBox_FaultRestoreTimes.SelectedIndex;
        }

        private void comboBox_SpdCtrlMD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // HandleSpdCtrlShow runs first. The branches below then set the same radio buttons'
            // IsEnabled again, so their values are the ones that remain.
            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = (byte)comboBox_SpdCtrlMD.SelectedIndex;

            byte bySpdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;

            HandleSpdCtrlShow(bySpdCtrlMd);

            // In clock mode, quick start is forced off and both of its buttons are locked. SPI
            // debug and motor direction are also locked, and the start clock box is usable only
            // when control mode is 2.
            if (m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd == SpdCtrlM_CLOCK)
            {
                radioBtn_QuickStaDis.IsChecked = true;
                radioBtn_QuickStaDis.IsEnabled = false;
                radioBtn_QuickStaEn.IsEnabled = false;

                radioBtn_SPIDebugDis.IsEnabled = false;
                radioBtn_SPIDebugEn.IsEnabled = false;
                radioBtn_MotorDirDis.IsEnabled = false;
                radioBtn_MotorDirEn.IsEnabled = false;

                if (m_sMotorParamCfg.m_sStartCfg.byControlMode == 2)
                    comboBox_StartClk.IsEnabled = true;
                else
                    comboBox_StartClk.IsEnabled = false;
            }
            else
            {
                radioBtn_QuickStaDis.IsEnabled = true;
                radioBtn_QuickStaEn.IsEnabled = true;

                comboBox_StartClk.IsEnabled = false;

                // Outside clock mode, SPI debug and motor direction stay usable only in I2C mode.
                if (m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd == SpdCtrlM_I2C)
                {
                    radioBtn_SPIDebugDis.IsEnabled = true;
                    radioBtn_SPIDebugEn.IsEnabled = true;
                    radioBtn_MotorDirDis.IsEnabled = true;
                    radioBtn_MotorDirEn.IsEnabled = true;
                }
                else
                {
                    radioBtn_SPIDebugDis.IsEnabled = false;
                    radioBtn_SPIDebugEn.IsEnabled = false;
                    radioBtn_MotorDirDis.IsEnabled = false;
                    radioBtn_MotorDirEn.IsEnabled = false;
                }
            }
        }

        private void comboBox_StartClk_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byStartClk = (byte)comboBox_StartClk.SelectedIndex;
        }

        private void comboBox_FgDiv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = (byte)comboBox_FgDiv.SelectedIndex;
        }

        private void comboBox_FgMul_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = (byte)comboBox_FgMul.SelectedIndex;
        }

        private void comboBox_FocDebug12_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = (byte)comboBox_FocDebug12.SelectedIndex;
        }

        private void comboBox_FocDebug34_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = (byte)comboBox_FocDebug34.SelectedIndex;
        }

        /// <summary>
        /// In analog or digital mode, SPI debug is forced off and both SPI and direction buttons
        /// are locked; other modes unlock them. The hysteresis captions show Hz in clock mode and
        /// percent otherwise. Always returns 0.
        /// </summary>
        private int HandleSpdCtrlShow(byte bySpdCtrlMd)
        {
            if ((bySpdCtrlMd == SpdCtrlM_Anolog) || (bySpdCtrlMd == SpdCtrlM_DIGITAL))
            {
                // Setting IsChecked raises the Checked event, which runs
                // radioBtn_SPIDebugDis_Checked and passes 1.
                radioBtn_SPIDebugDis.IsChecked = true;
                radioBtn_MotorDirDis.IsEnabled = false;
                radioBtn_MotorDirEn.IsEnabled = false;

                radioBtn_SPIDebugDis.IsEnabled = false;
                radioBtn_SPIDebugEn.IsEnabled = false;
            }
            else
            {
                radioBtn_MotorDirDis.IsEnabled = true;
                radioBtn_MotorDirEn.IsEnabled = true;

                radioBtn_SPIDebugDis.IsEnabled = true;
                radioBtn_SPIDebugEn.IsEnabled = true;
            }

            if (bySpdCtrlMd == SpdCtrlM_CLOCK)
            {
                radioButton_PwmOnOffhys0.Content = "8 Hz";
                radioButton_PwmOnOffhys1.Content = "20 Hz";
            }
            else
            {
                radioButton_PwmOnOffhys0.Content = "0.8%";
                radioButton_PwmOnOffhys1.Content = "1.6%";
            }

            return 0;
        }

        private void radioBtn_SPIDebugDis_Checked(object sender, RoutedEventArgs e)
        {
            // The Dis button passes 1 and the En button passes 0, matching the codes listed in
            // HandleSpiDebug.
            if (radioBtn_SPIDebugDis.IsChecked == true)
                HandleSpiDebug(1);
        }

        private void radioBtn_SPIDebugEn_Checked(object sender, RoutedEventArgs e)
        {
            if (radioBtn_SPIDebugEn.IsChecked == true)
                HandleSpiDebug(0);
        }

        private int HandleSpiDebug(byte bySpiDebug)
        {
            /*
            0: SPI gate driver interface
            1: PWM gate driver(default)
            */
            return 0;
        }

        /// <summary>
        /// Builds paths from the working directory and initialises the downloader library with the
        /// ini file, the given config file and pfnStatusCallback. strConfigFile is appended without
        /// a separator, so it must start with one, as in "\\conf\\IxbeZo.conf". _strCurPath is
        /// recorded only on success.
        /// </summary>
        public bool InitUserConfig(string strConfigFile)
        {
            try
            {
                string strConfPath = Environment.CurrentDirectory + "\\conf\\IxbeZo.ini";
                // m_strFilePath is set before the library call, so it changes even when
                // initialisation then fails.
                m_strFilePath = Environment.CurrentDirectory + "\\log\\FT8215OnoffTest.xls";
                string strConf = Environment.CurrentDirectory + strConfigFile;

                bool bRet = DllDebuggerAPI.DLL_GPL32DownloaderInitialize(strConfPath, strConf, pfnStatusCallback);
                // Returns false when the library initialisation reports failure. An exception
                // shows the messages and also returns false.
                if (!bRet)
                    return false;

                _strCurPath = strConfigFile;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show("load dll failed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// SourceInitialized is raised once the window handle exists, which is the earliest point
        /// where the HwndSource and its message hook can be obtained.
        /// </summary>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Acts only on WM_DEVICE_CHANGE. It always returns IntPtr.Zero and never sets handled, so
        /// every message still reaches default processing. Exceptions are shown in a message box
        /// instead of escaping the hook.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (WM_DEVICE_CHANGE == msg)
                {
                    int nPara = wParam.ToInt32();

                    OutputDebugString(nPara.ToString());

                    // Cleared first so an event type not in the switch starts from 0.
                    i32DevChangeFlag = 0;
                    switch (nPara)
                    {
                        case DBT_DEVICEARRIVAL:  //device plugged
                            // On arrival, the flag is set to 1 only if any removable drive is
                            // present.
                            DriveInfo[] arrDriveStr = DriveInfo.GetDrives();
                            foreach (DriveInfo drvStr in arrDriveStr)
                            {
                                if (drvStr.DriveType == DriveType.Removable)
                                {
                                    i32DevChangeFlag = 1;
                                    break;
                                }
                            }
                            break;
                        case DBT_DEVICEREMOVECOMPLETE:  //device pulled out
                            i32DevChangeFlag = 2;
                            break;
                        default:
                            break;
                    }

                    bool bRet = DllDebuggerAPI.DLL_GPL32DownloaderEnumerateDevices();
                    // If enumeration fails, EnumDevice is not called and the flag keeps the value
                    // chosen by the switch.
                    if (!bRet)
                        return IntPtr.Zero;

                    // This replaces the switch result: the flag becomes 1 when the library reports
                    // any device and 2 when it reports none.
                    int i32DevCount = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceCount();
                    if (i32DevCount > 0)
                        i32DevChangeFlag = 1;
                    else
                        i32DevChangeFlag = 2;

                    // EnumDevice reads i32DevChangeFlag, so the flag must be set before this call.
                    // It is reset afterwards, so a later direct call runs only EnumDevice's
                    // removal-detection part.
                    this.EnumDevice();
                    i32DevChangeFlag = 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Updates the stored device state to match the library's device list. Flag 1 adds devices,
        /// flag 2 removes devices found missing, and both return early when there is nothing to do.
        /// Returns false if the library enumeration, an empty serial, port lookup or device plug-in
        /// fails; otherwise true.
        /// </summary>
        public bool EnumDevice()
        {
            bool bRet = DllDebuggerAPI.DLL_GPL32DownloaderEnumerateDevices();
            if (!bRet)
                return false;

            int i32DevCount = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceCount();
            int i32Result = 0;
            // This single builder receives every serial read in this method. It is reused across
            // loop passes.
            StringBuilder sDevSN = new StringBuilder();
            sDevSN.Capacity = 50;

            int i32ChanIndex = 0;

            int i32DevCountOLD = arrDeviceSN.Count();
            // With flag 1, nothing is added while any serial is already stored. With flag 2,
            // nothing is removed while none are stored.
            if (i32DevChangeFlag == 1)
            {
                if (i32DevCountOLD > 0)
                    return true;
            }

            if (i32DevChangeFlag == 2)
            {
                if (i32DevCountOLD <= 0)
                    return true;
            }

            // Runs only when the library reports fewer devices than are stored. For each stored
            // index it reads that index's serial, then moves every stored serial that differs into
            // arrPulloutDeviceSN and drops its port entry. For example, with A and B stored and
            // index 0 returning A, A matches and i32Cnt becomes 1; B is moved out and
            // arrPortMapInfo[1] is removed.
            if (i32DevCount < i32DevCountOLD)
            {
                for (int i32Index = 0; i32Index < i32DevCountOLD; i32Index++)
                {
                    i32Result = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceSerial(i32Index, sDevSN);

                    int i32Cnt = 0;
                    // Iterating a ToArray snapshot lets arrDeviceSN.Remove run inside the loop
                    // without invalidating the enumeration.
                    foreach (string strDevSN_Old in arrDeviceSN.ToArray())
                    {
                        if (strDevSN_Old.CompareTo(sDevSN.ToString()) == 0)
                        {
                            i32Cnt++;
                            continue;
                        }
                        arrPulloutDeviceSN.Add(strDevSN_Old);
                        arrDeviceSN.Remove(strDevSN_Old);

                        // These fields keep the hub and port of the last removed entry, and
                        // PulloutUSBDevice uses them later.
                        m_wHubIndex = arrPortMapInfo.ElementAt(i32Cnt).wHubIndex;
                        m_wPortIndex = arrPortMapInfo.ElementAt(i32Cnt).wPortIndex;

                        arrPortMapInfo.RemoveAt(i32Cnt);
                    }
                }
            }

            if (i32DevChangeFlag == 1)
            {
                //插入设备
                for (int i32Index = 0; i32Index < i32DevCount; i32Index++)
                {
                    // Existing list entries that are not idle are skipped. Indexes beyond
                    // m_DevList's current size always get a new entry.
                    if (i32Index < m_DevList.Count)
                    {
                        CDevListItemData cData = m_DevList.ElementAt(i32Index);
                        if (cData.DevWorkState != CDevListItemData.WORKER_STATE.WS_IDLE)
                            continue;
                    }

                    CDevListItemData newDevData = new CDevListItemData();

                    try
                    {
                        i32Result = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceSerial(i32Index, sDevSN);
                        // An empty serial aborts the whole enumeration with false. An exception
                        // instead appends "fail" to whatever the builder already holds, and the
                        // loop carries on.
                        if ((sDevSN == null) || (sDevSN.Length <= 0))
                            return false;
                    }
                    catch (Exception)
                    {
                        sDevSN.Append("fail");
                    }

                    newDevData.DevWorkState = CDevListItemData.WORKER_STATE.WS_READY;

                    // The serial and the list entry are added before the port lookup. If the
                    // lookup or plug-in fails and returns false, these additions have already been
                    // made.
                    arrDeviceSN.Add(sDevSN.ToString());
                    newDevData.m_strDevSN = sDevSN.ToString();

                    m_DevList.Add(newDevData);

                    DllDebuggerAPI.S_DevMapInfo sMapInfo = new DllDebuggerAPI.S_DevMapInfo();

                    // Port info is looked up by the same index as the serial, keeping
                    // arrPortMapInfo in the same order as arrDeviceSN.
                    bRet = DllDebuggerAPI.DLL_GPDwnLibGetUSBPortInfoByIdx(i32Index, ref sMapInfo);
                    if (!bRet)
                        return false;

                    arrPortMapInfo.Add(sMapInfo);

                    // Selects this device in the library and re-runs InitUserConfig for it.
                    bRet = this.PluginUSBDevice(sDevSN.ToString(), sMapInfo.wHubIndex, sMapInfo.wPortIndex);
                    if (!bRet)
                        return false;

                    // The status bar is rebuilt from scratch for each added device. Its dot copies
                    // flagEllipse's fill and its message copies lblMessage.
                    statusBar1.Items.Clear();
                    TextBlock tb1 = new TextBlock();
                    tb1.Text = "Device:";
                    tb1.Width = 50;
                    tb1.HorizontalAlignment = HorizontalAlignment.Left;
                    statusBar1.Items.Add(tb1);

                    TextBlock tb2 = new TextBlock();
                    tb2.Text = "Connected";
                    tb2.Width = 70;
                    tb2.HorizontalAlignment = HorizontalAlignment.Left;
                    tb2.VerticalAlignment = VerticalAlignment.Stretch;
                    statusBar1.Items.Add(tb2);

                    TextBlock tb3 = new TextBlock();
                    tb3.Text = "Elaps Time:";
                    tb3.Width = 80;
                    statusBar1.Items.Add(tb3);

                    TextBlock tb4 = new TextBlock();
                    tb4.Text = "00:00:00";
                    tb4.Width = 80;
                    statusBar1.Items.Add(tb4);

                    Ellipse eps = new Ellipse();
                    eps.HorizontalAlignment = HorizontalAlignment.Right;
                    eps.VerticalAlignment = VerticalAlignment.Center;
                    eps.Width = 12;
                    eps.Height = 12;
                    eps.Fill = this.flagEllipse.Fill;
                    statusBar1.Items.Add(eps);

                    TextBlock tb5 = new TextBlock();
                    tb5.Width = 80;
                    tb5.Text = lblMessage.Content.ToString();
                    statusBar1.Items.Add(tb5);

                    TextBlock tb6 = new TextBlock();
                    tb6.Text = "All rights reserved.@2021 Sample Devices Ltd.";
                    statusBar1.Items.Add(tb6);

                    // Enabled once per added device, and m_bFindDev marks that a device was found.
                    btn_ReadID.IsEnabled = true;
                    btn_WriteID.IsEnabled = true;

                    m_bFindDev = true;
                }
            }

            if (i32DevChangeFlag == 2)
            {
                //拔出设备
                if (arrPulloutDeviceSN.Count > 0)
                {
                    i32ChanIndex = 0;

                    // Each pulled-out serial is matched against m_DevList. Entries that are doing
                    // or have ended a task are kept in the list and are not unplugged.
                    foreach (string strPulloutDevSN in arrPulloutDeviceSN)
                    {
                        for (i32ChanIndex = 0; i32ChanIndex < m_DevList.Count; i32ChanIndex++)
                        {
                            string strDevSN = m_DevList.ElementAt(i32ChanIndex).m_strDevSN;
                            if (strDevSN.CompareTo(strPulloutDevSN) == 0)
                            {
                                if ((m_DevList.ElementAt(i32ChanIndex).DevWorkState == CDevListItemData.WORKER_STATE.WS_DOINGTASK) ||
                                    (m_DevList.ElementAt(i32ChanIndex).DevWorkState == CDevListItemData.WORKER_STATE.WS_ENDEDTASK))
                                {
                                    continue;
                                }

                                // Unplugs using the hub and port stored during removal detection,
                                // then drops the list entry.
                                this.PulloutUSBDevice(strPulloutDevSN);
                                m_DevList.RemoveAt(i32ChanIndex);

                                statusBar1.Items.Clear();
                                TextBlock tb1 = new TextBlock();
                                tb1.Text = "Device:";
                                tb1.Width = 50;
                                statusBar1.Items.Add(tb1);

                                TextBlock tb2 = new TextBlock();
                                tb2.Text = "Disconnected";
                                tb2.Width = 80;
                                statusBar1.Items.Add(tb2);

                                TextBlock tb3 = new TextBlock();
                                tb3.Text = "Elaps Time:";
                                tb3.Width = 80;
                                statusBar1.Items.Add(tb3);

                                TextBlock tb4 = new TextBlock();
                                tb4.Text = "00:00:00";
                                tb4.Width = 80;
                                statusBar1.Items.Add(tb4);

                                Ellipse eps = new Ellipse();
                                eps.HorizontalAlignment = HorizontalAlignment.Right;
                                eps.VerticalAlignment = VerticalAlignment.Center;
                                eps.Width = 12;
                                eps.Height = 12;
                                eps.Fill = Brushes.Gray;
                                statusBar1.Items.Add(eps);

                                // Resets the motor status, fault and speed to 0, greys the flag
                                // dot, and shows the status text that GetMotorStatusByIndex
                                // returns for status 0.
                                m_byMotorStatus = 0;
                                m_byFaultStatus = 0;
                                m_wRunningSpeed = 0;

                                this.flagEllipse.Fill = Brushes.Gray;

                                TextBlock tb5 = new TextBlock();
                                tb5.Width = 80;

                                textBox_MotorStatus.Text = m_byMotorStatus.ToString();

                                StringBuilder sBuilder = new StringBuilder();
                                sBuilder.Capacity = 30;

                                GetMotorStatusByIndex(sBuilder, m_byMotorStatus);

                                lblMessage.Content = sBuilder.ToString();
                                tb5.Text = lblMessage.Content.ToString();

                                statusBar1.Items.Add(tb5);

                                TextBlock tb6 = new TextBlock();
                                tb6.Text = "All rights reserved.@2021 Sample Devices Ltd.";
                                statusBar1.Items.Add(tb6);
                            }
                        }
                    }
                    // After all matches, the pull-out list is cleared and the device buttons are
                    // disabled, whether or not any entry matched.
                    arrPulloutDeviceSN.Clear();

                    this.btnDebug.IsEnabled = false;
                    btnStop.IsEnabled = false;
                    btn_ReadID.IsEnabled = false;
                    btn_WriteID.IsEnabled = false;
                    btn_OnOffTest.IsEnabled = false;

                    m_bFindDev = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Selects the device by serial and then reloads the config through InitUserConfig. Returns
        /// false at the first step that fails.
        /// </summary>
        private bool PluginUSBDevice(string lpszDeviceSN, ushort wHubIndex, ushort wPortIndex)
        {
            bool bRet = false;

            bRet = DllDebuggerAPI.DLL_GPL32DownloaderSelectDevice(lpszDeviceSN);

            if (!bRet)
                return false;

            string strConfigFile = "\\conf\\IxbeZo.conf";
            bRet = this.InitUserConfig(strConfigFile);

            if (!bRet)
                return false;

            return bRet;
        }

        /// <summary>
        /// Passes m_wHubIndex and m_wPortIndex, which EnumDevice's removal-detection loop set,
        /// together with the given serial. Returns the library call's result.
        /// </summary>
        private bool PulloutUSBDevice(string lpszDeviceSN)
        {
            if (!DllDebuggerAPI.DLL_GPL32DownloadPlugOutDevice(m_wHubIndex, m_wPortIndex, lpszDeviceSN))
                return false;

            return true;
        }
    }
}
