/*
 * Shows the motor's status and fault codes on screen, loads default or file-based motor
 * parameters, saves them on close or on request, and runs the menu commands. Defaults go into
 * m_sMotorParamCfg, are shown on screen, and are read back from the controls by ConverUIToParam.
 * Open and save go through commonConfigSetting, which gets the window's parameter set just before
 * each save. The debug path captures the register set prepared by InitParamBeforeDebug into
 * sPreReg and can log it, or the efuse sets in sPreRReg, as text files under the log folder of the
 * current directory. m_isWindowClosing and m_byIsLoadDefault are flags that change how the slave
 * ID box reacts when it loses focus.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.CompilerServices;
using IxbeZo;
using System.ComponentModel;
using Microsoft.Win32;

namespace IxbeZo
{
    public partial class MainWindow : System.Windows.Window
    {
        #region
        /// <summary>
        /// Sets all six fault lamps to gray. GetFaultStringByIndex calls this first, so a fault
        /// that has cleared no longer shows red on the next update.
        /// </summary>
        private void InitStautsDisplay()
        {
            ellipse_DuZhan.Fill = Brushes.LightGray;
            ellipse_LossPhase.Fill = Brushes.LightGray;
            ellipse_UnderVoltage.Fill = Brushes.LightGray;
            ellipse_OverVoltage.Fill = Brushes.LightGray;
            ellipse_OverTemp.Fill = Brushes.LightGray;
            ellipse_OverCurrent.Fill = Brushes.LightGray;
        }
        /// <summary>
        /// Decodes the low six bits of the fault byte, one lamp and one name per bit: 0 Stall, 1
        /// LossPhase, 2 OVOL, 3 UVOL, 4 TSD, 5 OCP. Names are appended to strBuildTmp with no
        /// separator, so 0x05 gives "StallOVOL" with the stall and over-voltage lamps red. Bits 6
        /// and 7 are ignored. It always returns true.
        /// </summary>
        private bool GetFaultStringByIndex(StringBuilder strBuildTmp, byte byFaultStatus)
        {
            int nIndex = 0;
            byte byMask = 0;
            InitStautsDisplay();
            // With no fault bits set, the lamps stay gray from the reset above and nothing is
            // appended.
            if (byFaultStatus == 0)
                return true;
            for (nIndex = 0; nIndex < 6; nIndex++)
            {
                // byMask is non-zero only when bit nIndex is set. For example, 0x08 & (1 << 3) is
                // 8, so only case 3 (UVOL) fires.
                byMask = (byte)(byFaultStatus & (1 << nIndex));
                if (byMask > 0)
                {
                    switch (nIndex)
                    {
                        case 0:
                            strBuildTmp.Append("Stall");
                            ellipse_DuZhan.Fill = Brushes.Red;
                            break;
                        case 1:
                            strBuildTmp.Append("LossPhase");
                            ellipse_LossPhase.Fill = Brushes.Red;
                            break;
                        case 2:
                            strBuildTmp.Append("OVOL");
                            ellipse_OverVoltage.Fill = Brushes.Red;
                            break;
                        case 3:
                            strBuildTmp.Append("UVOL");
                            ellipse_UnderVoltage.Fill = Brushes.Red;
                            break;
                        case 4:
                            strBuildTmp.Append("TSD");
                            ellipse_OverTemp.Fill = Brushes.Red;
                            break;
                        case 5:
                            strBuildTmp.Append("OCP");
                            ellipse_OverCurrent.Fill = Brushes.Red;
                            break;
                        default:
                            break;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Replaces the builder's contents with the name of a motor state from 0 to 9, for example
        /// 4 gives "RUN". For any other index strStatus keeps the builder's old text, so after the
        /// remove and append the builder is unchanged. It always returns true.
        /// </summary>
        private bool GetMotorStatusByIndex(StringBuilder strBuildTmp, byte byIndex)
        {
            // The old text is captured before the switch so that its length can be removed
            // afterwards. strStatus starts as the same text so the default case has something to
            // append back.
            string strStatusTmp = strBuildTmp.ToString();
            string strStatus = strBuildTmp.ToString();
            switch (byIndex)
            {
                case 0:
                    strStatus = "IDLE";
                    break;
                case 1:
                    strStatus = "INITIAL";
                    break;
                case 2:
                    strStatus = "RSD";
                    break;
                case 3:
                    strStatus = "START";
                    break;
                case 4:
                    strStatus = "RUN";
                    break;
                case 5:
                    strStatus = "BRAKE";
                    break;
                case 6:
                    strStatus = "ALIGN";
                    break;
                case 7:
                    strStatus = "FAULT";
                    break;
                case 8:
                    strStatus = "SLEEP";
                    break;
                case 9:
                    strStatus = "RPD";
                    break;
                default:
                    break;
            }
            // Removing the old length and then appending leaves only the new status. For example,
            // "RUN" replaced by index 0 becomes "IDLE", not "RUNIDLE".
            int lenTmp = strStatusTmp.Length;
            if (lenTmp > 0)
                strBuildTmp.Remove(0, lenTmp);
            strBuildTmp.Append(strStatus);
            return true;
        }
        /// <summary>
        /// Writes the stored status values into their text boxes and resets the speed gauge to
        /// m_wRunningSpeed. The motor and fault bytes are shown in decimal and the word registers
        /// in hex.
        /// </summary>
        private void InitStatusReg()
        {
            textBox_MotorStatus.Text = m_byMotorStatus.ToString();
            textBox_FaultStatus.Text = m_byFaultStatus.ToString();

            StringBuilder strBuildTmp = new StringBuilder();
            strBuildTmp.Capacity = 30;
            // Index 0 is passed on purpose, so the message label always starts at "IDLE" whatever
            // m_byMotorStatus holds.
            GetMotorStatusByIndex(strBuildTmp, 0);
            lblMessage.Content = strBuildTmp.ToString();
            textBox_TargetSpeed.Text = m_wRunningSpeed.ToString();
            InitUCGauge(m_wRunningSpeed);

            string strIDArr;
            // X4 pads to at least four uppercase hex digits after the literal "0x", so 26 is shown
            // as "0x001A".
            strIDArr = string.Format("0x" + "{0:X4}", m_wTheta);
            textBox_THETA.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wOmega);
            textBox_OMEGA.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wUDCVal);
            textBox_UDC.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wWOUTVal);
            textBox_WOUT.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wUQVal);
            textBox_UQ.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wUDVal);
            textBox_UD.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIA_MaxVal);
            textBox_IA_MAX.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIB_MaxVal);
            textBox_IB_MAX.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIC_MaxVal);
            textBox_IC_MAX.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIA_ARefVal);
            textBox_IA_AREF.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIB_ARefVal);
            textBox_IB_AREF.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIC_ARefVal);
            textBox_IC_AREF.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wEmfVal);
            textBox_EMF.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wPwmReal);
            textBox_PWM_REAL.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIQFDBVal);
            textBox_IQFDB.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wTimArrVal);
            textBox_tim_arr.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wIPDPositionVal);
            textBox_IPDPOSITION.Text = strIDArr;
            strIDArr = string.Format("0x" + "{0:X4}", m_wSpdCtrl);
            textBox_StatusReg_SpdCtrl.Text = strIDArr;
        }
        /// <summary>
        /// Restores factory parameters and refreshes the screen. The order matters: defaults are
        /// written into m_sMotorParamCfg before the display and status steps, and ConverUIToParam
        /// runs last. It always returns true.
        /// </summary>
        private bool LoadDefaultConfig()
        {
            // Clearing this flag makes a rejected slave ID entry fall back to the resource default
            // instead of the stored bySlaveId.
            m_byIsLoadDefault = 0;
            Init2DefaultConfig();
            HandleParamDisplay();
            InitStatusReg();
            ConverUIToParam();
            return true;
        }
        /// <summary>
        /// Gives every field of m_sMotorParamCfg its default: the resource value where the code
        /// names a default resource, otherwise a valid slider tick, a combo index or a flag.
        /// </summary>
        private void Init2DefaultConfig()
        {
            // 电机硬件参数
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = byte.Parse((string)FindResource("TextBox_JiDuiShu"));
            // Each value read through FindResource must exist as a string resource that parses to
            // the field's type. A missing key, bad text or an out-of-range number throws here, and
            // LoadDefaultConfig does not catch it.
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = 0;
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu = float.Parse((string)FindResource("TextBox_DianZu"));
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan = float.Parse((string)FindResource("TextBox_DianGan"));
            m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi = float.Parse((string)FindResource("TextBox_FanDianDongShi"));
            m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu = float.Parse((string)FindResource("TextBox_CaiYandDianZu"));

            // FOC参数: slider values are ticks of their Cfg_Foc... resources
            m_sMotorParamCfg.m_sFocParamCfg.bySMPMode = 0;
            m_sMotorParamCfg.m_sFocParamCfg.byStaTsam0En = 0;
            m_sMotorParamCfg.m_sFocParamCfg.byPllSmoEn = 0;
            m_sMotorParamCfg.m_sFocParamCfg.byStaPllEn = 0;
            m_sMotorParamCfg.m_sFocParamCfg.bySeg7En = 0;
            m_sMotorParamCfg.m_sFocParamCfg.bySta7SegEn = 0;
            m_sMotorParamCfg.m_sFocParamCfg.byAtanEn = 0;
            m_sMotorParamCfg.m_sFocParamCfg.byStaSin = 0;
            m_sMotorParamCfg.m_sFocParamCfg.wFreqBase = 640;
            m_sMotorParamCfg.m_sFocParamCfg.bySampleTime = 3;
            m_sMotorParamCfg.m_sFocParamCfg.bySpdBw = 1;
            m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = 1;
            m_sMotorParamCfg.m_sFocParamCfg.fLeadAngleSet = 8.47f;
            m_sMotorParamCfg.m_sFocParamCfg.byEkNum = 1;
            m_sMotorParamCfg.m_sFocParamCfg.wEbw = ushort.Parse((string)FindResource("Cfg_FocEbwTxtBox"));
            m_sMotorParamCfg.m_sFocParamCfg.fAtoBw = float.Parse((string)FindResource("Cfg_FocAtoBw"));

            // IPD/预定位参数
            m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD10 = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD11 = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD12 = 1;
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD20 = 0;
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD21 = 3;

            // 启动参数: speed control (mode 2)
            m_sMotorParamCfg.m_sStartCfg.byControlMode = 2;
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx = 15;
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold = 0;
            m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 0;
            m_sMotorParamCfg.m_sStartCfg.fStartCurrent = float.Parse((string)FindResource("Cfg_StartCurrent"));
            m_sMotorParamCfg.m_sStartCfg.fFocEfreqMinx = 1.4f;

            // 运行参数
            m_sMotorParamCfg.m_sRunCfg.byStaIncTime = 0;
            m_sMotorParamCfg.m_sRunCfg.byStbInc = 3;
            m_sMotorParamCfg.m_sRunCfg.byStaInc = 3;
            m_sMotorParamCfg.m_sRunCfg.byWoutMax = byte.Parse((string)FindResource("Cfg_RunWoutMaxDef"));
            m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhys = 0;
            m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhysClk = 0;
            m_sMotorParamCfg.m_sRunCfg.fDqKp = float.Parse((string)FindResource("Cfg_RunDQKP"));
            m_sMotorParamCfg.m_sRunCfg.fDqKi = float.Parse((string)FindResource("Cfg_RunDQKI"));
            m_sMotorParamCfg.m_sRunCfg.fWKp = float.Parse((string)FindResource("Cfg_RunWKP"));
            m_sMotorParamCfg.m_sRunCfg.fWKi = float.Parse((string)FindResource("Cfg_RunWKI"));

            // 顺逆风处理参数
            m_sMotorParamCfg.m_sWindHandleCfg.byRsdEn = 0;
            m_sMotorParamCfg.m_sWindHandleCfg.byStaticSpeed = 8;
            m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = 80;
            m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed = 0;

            // 保护参数
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = 0;
            m_sMotorParamCfg.m_sProtectCfg.byLock0 = 0;
            m_sMotorParamCfg.m_sProtectCfg.byLock1 = 0;
            m_sMotorParamCfg.m_sProtectCfg.byLock2 = 0;
            m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = 0;
            m_sMotorParamCfg.m_sProtectCfg.byLockEmfThd = 3;
            m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed = ushort.Parse((string)FindResource("Cfg_PtLockMinSpeed"));
            m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed = ushort.Parse((string)FindResource("Cfg_PtLockMaxSpeed"));
            m_sMotorParamCfg.m_sProtectCfg.fLockEmf = 1.0f;
            m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent = float.Parse((string)FindResource("Cfg_PtLPNorhCurrent"));

            // 其他参数
            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = 0;
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 0;
            m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0;
            m_sMotorParamCfg.m_sOhterCfg.byQuickSta = 0;
            m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 0;
            m_sMotorParamCfg.m_sOhterCfg.byStartClk = 0;
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = 0;
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = 0;
            m_sMotorParamCfg.m_sOhterCfg.byFgIdleSet = 0;
            m_sMotorParamCfg.m_sOhterCfg.byFgSet = 0;
            m_sMotorParamCfg.m_sOhterCfg.byFgRd = 0;

            // 扩展参数: VRefSel 0 is the 4.5 V reference
            m_sMotorParamCfg.m_sExtendCfg.bySpeedVSet = 0;
            m_sMotorParamCfg.m_sExtendCfg.byVRefSel = 0;
            m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel = 0;
            m_sMotorParamCfg.m_sExtendCfg.wLimitSpeed = ushort.Parse((string)FindResource("Cfg_RunLimitSpeed"));

            // 目标速度曲线: the previous mode matches the control mode above (byControlMode = 2)
            m_sMotorParamCfg.m_sTargetSpdCurve.byPreCtrlMode = 2;
            m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel = 3;
            m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 0;
            m_sMotorParamCfg.m_sTargetSpdCurve.byXON0 = byte.Parse((string)FindResource("Cfg_CurveCfgXON0Def"));
            m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON = byte.Parse((string)FindResource("Cfg_CurveCfgXONDef"));
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON = byte.Parse((string)FindResource("Cfg_CurveCfgYONDef"));
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_25 = byte.Parse((string)FindResource("Cfg_CurveCfgY25Def"));
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_50 = byte.Parse((string)FindResource("Cfg_CurveCfgY50Def"));
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_75 = byte.Parse((string)FindResource("Cfg_CurveCfgY75Def"));
            m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed = ushort.Parse((string)FindResource("Cfg_RunMinSpeed"));
            m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed = ushort.Parse((string)FindResource("Cfg_RunMaxSpeed"));
            m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent = float.Parse((string)FindResource("Cfg_RunMinCurrent"));
            m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent = float.Parse((string)FindResource("Cfg_RunMaxCurrent"));

            // 用户状态信息: slave ID is hex text
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = Convert.ToByte((string)FindResource("Cfg_UserCfgSlvID"), 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byte.Parse((string)FindResource("Cfg_UserCfgSpdCtrlDef"));
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byPwmEn = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = 0;

            // 开关机测试参数: duties in percent, durations and detect times in seconds
            m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = 50;
            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = 10;
            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = 10;
            m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = 100;
            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed = 1000;
            m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime = 0;
            m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime = 10;

            // 特殊寄存器参数: as SpecialSettingWindow's defaults, all 0 except RSD brake enable
            m_sMotorParamCfg.m_eSpecialRegCfg.byOcpSel = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.bySlpDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byOvpSel = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byTsdSel = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byDzSet = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byDpmDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byOvpDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byOcpDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byBootMod = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byUvloDis = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byIsdBrakeEn = 1;
            m_sMotorParamCfg.m_eSpecialRegCfg.byIdleBrakeEn = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byTSMin = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byRvsAlignEn = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byRvsCutSel = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byNewSingle = 0;
            m_sMotorParamCfg.m_eSpecialRegCfg.byDigTst = 0;
        }

        /// <summary>
        /// Returns 1 when commonConfigSetting is null, otherwise the result of SaveConfig, where 0
        /// means success. It saves whatever set commonConfigSetting already holds, so callers run
        /// UpdateUIDataToUserCfg first.
        /// </summary>
        public int SaveSpecifyConfig(string filename)
        {
            int nRes = 0;

            if (commonConfigSetting == null)
                return 1;
            nRes = commonConfigSetting.SaveConfig(filename);
            if (nRes != 0)
                return nRes;

            return nRes;
        }
        /// <summary>
        /// Opens a .pfd file through commonConfigSetting and makes its parameter set
        /// m_sMotorParamCfg. Non-zero on failure; the window then keeps the set it had.
        /// </summary>
        public int OpenSpecifyConfig(string filename)
        {
            int nRes = commonConfigSetting.OpenConfig(filename);
            if (nRes == 0)
                m_sMotorParamCfg = commonConfigSetting.m_sMotorParamCfg;
            return nRes;
        }

        /// <summary>
        /// Hands the window's parameter set to commonConfigSetting, which SaveSpecifyConfig saves.
        /// </summary>
        private void UpdateUIDataToUserCfg()
        {
            commonConfigSetting.m_sMotorParamCfg = m_sMotorParamCfg;
        }

        /// <summary>
        /// On close, if startup finished, it collects the screen into the parameters, records the
        /// log checkbox, saves to a fixed file and stops the on/off timers and the test thread.
        /// Every exception in that block is swallowed, so a failed save or thread stop never
        /// prevents shutdown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                int nRes;
                string strPath;
                if (m_isInitialized)
                {
                    nRes = 0;
                    ConverUIToParam();
                    UpdateUIDataToUserCfg();
                    commonConfigSetting.m_byLogEn = 0;
                    if (checkBox_LogEn.IsChecked == true)
                    {
                        commonConfigSetting.m_byLogEn = 1;
                    }

                    // The file is UserConfigFile\FTClosedConfig.pfd under the current directory.
                    // If that folder is missing, the save presumably fails and the setting below
                    // is not updated.
                    strPath = Environment.CurrentDirectory + "\\UserConfigFile" + "\\FTClosedConfig." + "pfd";
                    nRes = SaveSpecifyConfig(strPath);
                    // CurrentConfig is updated only after a successful save, so it never points at
                    // a file that failed to write.
                    if (nRes == 0)
                    {
                        Properties.Settings.Default.CurrentConfig = strPath;
                        Properties.Settings.Default.Save();
                    }
                    OnTimer.Stop();
                    OffTimer.Stop();
                    // A suspended thread is first told the test is finished and given a total
                    // count of 0, then resumed, so it can leave its loop before Abort. Join waits
                    // for it to end if it is still alive.
                    if (timeThread.ThreadState == System.Threading.ThreadState.Suspended)
                    {
                        m_bFinishedTest = true;
                        m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = 0;
                        timeThread.Resume();
                    }
                    timeThread.Abort();
                    if (timeThread.IsAlive)
                        timeThread.Join();
                }
            }
            catch
            {

            }
            // Set before Shutdown so that LostFocus handlers such as textBox_SlvID_LostFocus
            // return early and show no message boxes while the window is torn down.
            m_isWindowClosing = true;
            Application.Current.Shutdown();

        }
        /// <summary>
        /// Opens LoginWindow as a modal dialog only while Left Ctrl, F and T are all held at the
        /// same moment. Close runs once the dialog returns.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.F) && Keyboard.IsKeyDown(Key.T))
            {
                LoginWindow loginWindow = new LoginWindow();
                loginWindow.ShowDialog();
                loginWindow.Close();
            }
        }
        private void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            int nRes = 0;
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // The dialog starts in the UserConfigFile folder, the same folder Window_Closing saves
            // into.
            dlg.InitialDirectory = Environment.CurrentDirectory + "\\UserConfigFile";
            dlg.Filter = "pfd files(*.Pfd,*.pfd)|*.Pfd;*pfd|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                // The screen is cleared before the open is attempted, so UpdateUserConfigToUI
                // below is what fills it again, both on success and on failure.
                ClearUIContent();
                nRes = OpenSpecifyConfig(dlg.FileName);
                // On failure the window keeps the set it had, and that set is shown again below.
                if (nRes != 0)
                    System.Windows.MessageBox.Show("open config file failed.");
                UpdateUserConfigToUI();
                // The log checkbox follows the loaded m_byLogEn: only the value 1 checks it, and
                // any other value leaves it unchecked.
                checkBox_LogEn.IsChecked = false;
                if (commonConfigSetting.m_byLogEn == 1)
                {
                    checkBox_LogEn.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears the screen and then refills it from the factory defaults through
        /// LoadDefaultConfig.
        /// </summary>
        private void MenuLoadDefaultCfg_Click(object sender, RoutedEventArgs e)
        {
            ClearUIContent();
            LoadDefaultConfig();
        }
        /// <summary>
        /// An enabled Debug button stands for an open device connection. The menu item therefore
        /// refuses to run, with a warning, while that button is disabled.
        /// </summary>
        private void MenuDebug_Click(object sender, RoutedEventArgs e)
        {
            if (!btnDebug.IsEnabled)
            {                
                System.Windows.MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return;
            }
            // The operation type is set before executing because InitParamBeforeDebug reads
            // m_eBtnOptType to decide whether the on-screen speed control value is kept.
            m_eBtnOptType = E_BtnOptType.eBtn_OPT_DEBUG;
            ExecuteDebugOperation();
        }
        /// <summary>
        /// Same gate as MenuDebug_Click, but on the Stop button. The eBtn_OPT_STOP type makes
        /// InitParamBeforeDebug keep the previous bySpdCtrl.
        /// </summary>
        private void MenuStop_Click(object sender, RoutedEventArgs e)
        {
            if (!btnStop.IsEnabled)
            {
                System.Windows.MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return;
            }
            m_eBtnOptType = E_BtnOptType.eBtn_OPT_STOP;
            ExecuteStopOperation();
        }
        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("      FT8215 V1.0.3\r\n www.selrotec.com");
        }
        /// <summary>
        /// Screen values and the log flag are collected before the dialog opens. The parameters
        /// reach commonConfigSetting and disk only if the user confirms a file name.
        /// </summary>
        private void MenuSave_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "pfd files(*.pfd)|*.pfd";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
            ConverUIToParam();

            commonConfigSetting.m_byLogEn = 0;
            if (checkBox_LogEn.IsChecked == true)
            {
                commonConfigSetting.m_byLogEn = 1;
            }

            if (dlg.ShowDialog() == true)
            {
                UpdateUIDataToUserCfg();
                SaveSpecifyConfig(dlg.FileName.ToString());
            }
        }
        /// <summary>
        /// Checks the slave ID text as hex from 0x00 to 0x7F. Text that fails to parse, or a value
        /// above 127 (for example "80", which is 128), shows a message and restores the box. A
        /// valid entry is left as typed and is not stored into the parameters here.
        /// </summary>
        private void textBox_SlvID_LostFocus(object sender, RoutedEventArgs e)
        {
            // During shutdown, focus changes can fire this handler, so it returns without checking
            // or showing a message.
            if (m_isWindowClosing)
                return;
            int nRes = 0;
            string strSlvId = textBox_SlvID.Text;
            try
            {
                // Text that is not hex, or that is too large for a byte (such as "1FF"), throws
                // and ends in the catch below with the same message.
                byte byRetValue = System.Convert.ToByte(strSlvId, 16);
                if (byRetValue > 127)
                {
                    System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0x7F.");
                    nRes = 1;
                }
            }
            catch (System.Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0x7F.");
                nRes = 1;
            }
            if (nRes != 0)
            {
                // Which text is restored depends on m_byIsLoadDefault. When it is 1, the stored
                // bySlaveId is formatted as 0x plus two hex digits (5 becomes "0x05"). Otherwise
                // the raw resource default text is used.
                if (m_byIsLoadDefault == 1)
                {
                    byte byVal = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
                    string strSlaveIDCfg;
                    strSlaveIDCfg = string.Format("0x" + "{0:X2}", byVal);
                    textBox_SlvID.Text = strSlaveIDCfg;
                }
                else textBox_SlvID.Text = (string)FindResource("Cfg_UserCfgSlvID");
            }
        }
        private void textBox_UID1_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Sets the debug operation type, which InitParamBeforeDebug reads, and runs the debug
        /// operation. Unlike MenuDebug_Click, it does not check for a connection first.
        /// </summary>
        private void btnDebug_Click(object sender, RoutedEventArgs e)
        {
            m_eBtnOptType = E_BtnOptType.eBtn_OPT_DEBUG; 
            ExecuteDebugOperation();
        }
        /// <summary>
        /// Returns ExecuteDebugOpt's result, where 0 is success. Only on success is m_byDebugFlag
        /// set to 1 and, if the log checkbox is checked, the register set written to
        /// logWriteReg.txt.
        /// </summary>
        private int ExecuteDebugOperation()
        {
            int nRes = 0;
            nRes = ExecuteDebugOpt();
            if (nRes == 0)
            {
                m_byDebugFlag = 1;
                if (checkBox_LogEn.IsChecked == true)
                {
                    LogWriteDataToTxt();
                }
            }
            return nRes;
        }
        /// <summary>
        /// Copies the first byRegisterNum entries of sPreReg into a fresh snapshot and writes it to
        /// log\logWriteReg.txt. byRegisterNum must not exceed MAX_I2C_SEQ_NUM or the copy throws. A
        /// failed write is not reported, because the method always returns true.
        /// </summary>
        private bool LogWriteDataToTxt()
        {
            DllDebuggerAPI.S_PreReg sLogPreReg;
            sLogPreReg = new DllDebuggerAPI.S_PreReg();
            sLogPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            int nIndex = 0;
            sLogPreReg.byRegisterNum = sPreReg.byRegisterNum;
            for (nIndex = 0; nIndex < sPreReg.byRegisterNum; nIndex++)
            {
                sLogPreReg.adwRegAdd[nIndex] = sPreReg.adwRegAdd[nIndex];
                sLogPreReg.adwRegVal[nIndex] = sPreReg.adwRegVal[nIndex];
            }
            string strFile;
            strFile = Environment.CurrentDirectory + "\\log\\" + "logWriteReg.txt";
            WriteArrayToTxt(sLogPreReg, strFile);
            return true;
        }
        /// <summary>
        /// Same snapshot of sPreReg as LogWriteDataToTxt, but written to log\logReadReg.txt. It is
        /// public and always returns true.
        /// </summary>
        public bool LogReadDataToTxt()
        {
            DllDebuggerAPI.S_PreReg sLogPreReg;
            sLogPreReg = new DllDebuggerAPI.S_PreReg();
            sLogPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            int nIndex = 0;
            sLogPreReg.byRegisterNum = sPreReg.byRegisterNum;
            for (nIndex = 0; nIndex < sPreReg.byRegisterNum; nIndex++)
            {
                sLogPreReg.adwRegAdd[nIndex] = 0;
                sLogPreReg.adwRegVal[nIndex] = 0;
                sLogPreReg.adwRegAdd[nIndex] = sPreReg.adwRegAdd[nIndex];
                sLogPreReg.adwRegVal[nIndex] = sPreReg.adwRegVal[nIndex];
            }
            string strFile;
            strFile = Environment.CurrentDirectory + "\\log\\" + "logReadReg.txt";
            WriteArrayToTxt(sLogPreReg, strFile);
            return true;
        }
        /// <summary>
        /// Snapshots the first byRegisterNum address and value pairs of sPreRReg into
        /// log\logWriteEfuse.txt. It always returns true.
        /// </summary>
        private bool LogWriteEfuseToTxt()
        {
            DllDebuggerAPI.S_PreReg sLogEfuse;
            sLogEfuse = new DllDebuggerAPI.S_PreReg();
            sLogEfuse.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogEfuse.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            int nIndex = 0;
            sLogEfuse.byRegisterNum = sPreRReg.byRegisterNum;
            for (nIndex = 0; nIndex < sPreRReg.byRegisterNum; nIndex++)
            {
                sLogEfuse.adwRegAdd[nIndex] = sPreRReg.adwRegAdd[nIndex];
                sLogEfuse.adwRegVal[nIndex] = sPreRReg.adwRegVal[nIndex];
            }
            string strFile;
            strFile = Environment.CurrentDirectory + "\\log\\" + "logWriteEfuse.txt";
            WriteArrayToTxt(sLogEfuse, strFile);
            return true;
        }
        /// <summary>
        /// Takes addresses from sPreRReg but values from m_byREfuseArr at the same index, so
        /// m_byREfuseArr must hold at least sPreRReg.byRegisterNum entries. The output goes to
        /// log\logReadEfuse.txt.
        /// </summary>
        private bool LogReadEfueToTxt()
        {
            DllDebuggerAPI.S_PreReg sLogEfuse;
            sLogEfuse = new DllDebuggerAPI.S_PreReg();
            sLogEfuse.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sLogEfuse.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            int nIndex = 0;
            sLogEfuse.byRegisterNum = sPreRReg.byRegisterNum;
            for (nIndex = 0; nIndex < sPreRReg.byRegisterNum; nIndex++)
            {
                sLogEfuse.adwRegAdd[nIndex] = sPreRReg.adwRegAdd[nIndex];
                sLogEfuse.adwRegVal[nIndex] = m_byREfuseArr[nIndex];
            }
            string strFile;
            strFile = Environment.CurrentDirectory + "\\log\\" + "logReadEfuse.txt";
            WriteArrayToTxt(sLogEfuse, strFile);
            return true;
        }
        /// <summary>
        /// Joins the strings with '|' and overwrites the file at path, so {"a","b"} is written as
        /// "a|b". It returns false for a null argument or any exception.
        /// </summary>
        private bool ArrayToTxt(string[] array, string path)
        {
            if (path == null || array == null)
            {
                return false;
            }
            try
            {
                string text = "";
                foreach (string row in array)
                {
                    text += row;
                    text += "|"; //末尾多加了一个分割符
                }
                // This drops the one extra separator added after the last row. For an empty array
                // the text is "", Substring(0, -1) throws, and the catch returns false.
                text = text.Substring(0, text.Length - 1);
                FileStream fs = new FileStream(path, FileMode.Create);

                StreamWriter sw = new StreamWriter(fs);
                //开始写入
                sw.Write(text);
                //清空缓冲区
                sw.Flush();
                //关闭流
                sw.Close();
                fs.Close();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the whole file and splits it on '|', which reverses ArrayToTxt. It returns null
        /// for a null path or any read error. An empty file gives an array holding one empty
        /// string.
        /// </summary>
        private string[] TxtToArray(string path)
        {
            if (path == null)
            {
                return null;
            }
            try
            {
                string text = "";

                StreamReader sr = new StreamReader(path);

                text = sr.ReadToEnd();//一直读取到文件结束
                sr.Close();
                return text.Split('|');
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a fixed header and then one line per register, such as "   Reg[0x85] =  0x0A", to
        /// path, replacing any existing file. It returns false for a null path or any exception.
        /// </summary>
        private bool WriteArrayToTxt(DllDebuggerAPI.S_PreReg sPregParm, string path)
        {
            if (path == null)
            {
                return false;
            }
            try
            {
                uint dwAddr = 0;
                uint dwData = 0;
                string strWriteTxt = "";
                string strWriteTxtTmp = "";
                string strAddr = "";
                string strData = "";
                bool bFirst = true;

                // bFirst is always true at this point, so the header is always written.
                if (bFirst)
                {
                    strWriteTxt += ("        SelroTec  FT8215  Debugger    ") + "\r\n";
                    strWriteTxt += "----------------------------------------------------------------" + "\r\n";
                    strWriteTxt += "      Type      Value" ;
                    strWriteTxt += "\r\n";
                    strWriteTxt += "----------------------------------------------------------------" + "\r\n";
                    bFirst = false;
                }
                for (int i=0;i<sPregParm.byRegisterNum;i++)
                {
                    dwAddr = sPregParm.adwRegAdd[i];
                    dwData = sPregParm.adwRegVal[i];
                    // The casts to Byte keep only the low eight bits of the address and the value,
                    // so 0x1234 would print as 0x34.
                    Byte byMtpData= (Byte)dwAddr;
                    strAddr = string.Format("0x" + "{0:X2}", byMtpData);
                    strAddr = "   Reg[" + strAddr + "]";
                    strWriteTxtTmp = strAddr;

                    byMtpData = (Byte)dwData;
                    strData = string.Format("0x" + "{0:X2}", byMtpData);
                    strData = " " + strData ;
                    strWriteTxtTmp = strWriteTxtTmp + " = " + strData;
                    strWriteTxt += strWriteTxtTmp + "\r\n";
                }
                // Only the final character, the '\n' of the last "\r\n", is removed, so the file
                // ends with '\r'. With zero registers, it removes the last '\n' of the header.
                strWriteTxt = strWriteTxt.Substring(0, strWriteTxt.Length - 1);
                FileStream fs = new FileStream(path, FileMode.Create);

                StreamWriter sw = new StreamWriter(fs);
                //开始写入
                sw.Write(strWriteTxt);
                //清空缓冲区
                sw.Flush();
                //关闭流
                sw.Close();
                fs.Close();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Same behavior as TxtToArray: the whole file split on '|', or null on a null path or a
        /// read error.
        /// </summary>
        private string[] ReadTxtToArray(string path)
        {
            if (path == null)
            {
                return null;
            }
            try
            {
                string text = "";

                StreamReader sr = new StreamReader(path);

                text = sr.ReadToEnd();//一直读取到文件结束
                sr.Close();
                return text.Split('|');
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Collects the screen into the parameters, runs CaclulateParam, and fills sPreReg with 40
        /// address and value pairs taken from m_byEfuseArr. It returns 1 if the calculation fails
        /// and 0 otherwise.
        /// </summary>
        private int InitParamBeforeDebug()
        {
            // bySpdCtrl is saved before ConverUIToParam overwrites it, so it can be put back
            // below.
            byte bySpdCtrl = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl;
            ConverUIToParam();
            // During an on/off test or a Stop operation, the speed control value from the screen
            // is discarded in favor of the one held before.
            if (m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn == 1 || m_eBtnOptType == E_BtnOptType.eBtn_OPT_STOP)
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = bySpdCtrl;
            bool bRes = false;
            bRes = CaclulateParam();
            if (!bRes)
                return 1;

            int nIndex = 0;
            // Forty entries are written, so sPreReg's arrays and m_byEfuseArr must each have at
            // least 40 elements.
            sPreReg.byRegisterNum = 40;
            byte byAddr = 0;
            for (nIndex = 0; nIndex < sPreReg.byRegisterNum; nIndex++)
            {
                // Entries 0 to 34 go to the consecutive addresses 0x85 to 0xA7, for example index
                // 2 goes to 0x87.
                if (nIndex <= 34)
                {
                    sPreReg.adwRegAdd[nIndex] = (uint)(0x85 + nIndex);
                    sPreReg.adwRegVal[nIndex] = m_byEfuseArr[nIndex];
                }
                else
                {
                    // The last five entries, 35 to 39, go to the addresses 0x04, 0x06, 0x02, 0x03
                    // and 0xF2, in that order. They still take their values from m_byEfuseArr at
                    // the same index.
                    if (nIndex == 35)
                        byAddr = 0x04;
                    else if (nIndex == 36)
                        byAddr = 0x06;
                    else if (nIndex == 37)
                        byAddr = 0x02;
                    else if (nIndex == 38)
                        byAddr = 0x03;
                    else
                        byAddr = 0xF2;
                    sPreReg.adwRegAdd[nIndex] = byAddr;
                    sPreReg.adwRegVal[nIndex] = m_byEfuseArr[nIndex];
                }
            }

            return 0;
        }
    }
}
