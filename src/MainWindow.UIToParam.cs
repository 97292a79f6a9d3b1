/*
 * Copies the values shown in the window's input controls into the motor parameter configuration
 * object, and builds slider tick marks from string resources. ConverUIToParam writes into one
 * sub-object of m_sMotorParamCfg per settings group (hardware, FOC, alignment, start, run, wind
 * handling, protection, other, extend, curve, user status, on/off test). Text is parsed as byte,
 * ushort or float, combo box selected indices are cast straight to byte fields, and radio-button
 * groups become small codes. It returns false only when the config object is null; text that is
 * malformed or out of range throws from the parse calls, and fields written before that point stay
 * updated. InitSliderTicks reads resources keyed by a prefix plus "Cnt" or a prefix plus an index,
 * and sets the slider range and ticks from them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using static System.Net.WebRequestMethods;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fills every group of m_sMotorParamCfg from the current control states in a fixed
        /// top-to-bottom order and returns true, so callers must be ready for format or overflow
        /// exceptions from any parse step.
        /// </summary>
        private bool ConverUIToParam()
        {
            // Checked before any control is read, so a missing config object leaves nothing
            // half-written and the caller gets false instead of an exception.
            if (m_sMotorParamCfg == null) return false;

            //Hw
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = byte.Parse(textBox_JiDuiShu.Text);
            // float.Parse uses the current culture, so the decimal separator the user must type
            // follows the system locale ("0.5" in one locale, "0,5" in another).
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan = float.Parse(textBox_DianGan.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu = float.Parse(textBox_DianZu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi = float.Parse(textBox_FanDianDongShi.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu = float.Parse(textBox_CaiYandDianZu.Text);
            // SelectedIndex is -1 when nothing is selected, and in the default unchecked context
            // the cast turns that into 255 rather than failing.
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = (byte)comboBox_FanDaBeiShu.SelectedIndex;


            //foc
            if (comboBox_SMPMode.SelectedIndex == 2)
                m_sMotorParamCfg.m_sFocParamCfg.bySMPMode = (byte)(comboBox_SMPMode.SelectedIndex + 1);
            else
                m_sMotorParamCfg.m_sFocParamCfg.bySMPMode = (byte)(comboBox_SMPMode.SelectedIndex);
            //暂时采样功能
            if (radioButton_staTsam0_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.byStaTsam0En = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.byStaTsam0En = 0x01;
            //Pll smo
            if (radioButton_PllSmo_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.byPllSmoEn = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.byPllSmoEn = 0x01;
            //Pll
            if (radioButton_StaPll_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.byStaPllEn = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.byStaPllEn = 0x01;

            //7Seg
            if (radioButton_Seg7En_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.bySeg7En = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.bySeg7En = 0x01;

            //Sta7Seg
            if (radioButton_Sta7Seg_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.bySta7SegEn = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.bySta7SegEn = 0x01;

            //Atan
            if (radioButton_Atan_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.byAtanEn = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.byAtanEn = 0x01;
            //Sin
            if (radioButton_StaSin_Dis.IsChecked == true)
                m_sMotorParamCfg.m_sFocParamCfg.byStaSin = 0x00;
            else
                m_sMotorParamCfg.m_sFocParamCfg.byStaSin = 0x01;


            // Text blocks are parsed the same way as text boxes, so their displayed text must be a
            // plain number within the target type's range (0–65535 here, 0–255 for the byte fields
            // below).
            m_sMotorParamCfg.m_sFocParamCfg.wFreqBase = ushort.Parse(txtBlock_BaseFreq.Text);
            m_sMotorParamCfg.m_sFocParamCfg.bySampleTime = byte.Parse(txtBlock_SampleTime.Text);
            m_sMotorParamCfg.m_sFocParamCfg.bySpdBw = byte.Parse(txtBlock_SpdBw.Text);
            m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = byte.Parse(txtBlock_EBwMode.Text);
            m_sMotorParamCfg.m_sFocParamCfg.fLeadAngleSet = float.Parse(txtBlock_LeadAngle.Text);
            m_sMotorParamCfg.m_sFocParamCfg.byEkNum = byte.Parse(txtBlock_EKNum.Text);
            m_sMotorParamCfg.m_sFocParamCfg.wEbw = ushort.Parse(textBox_EBw.Text);
            m_sMotorParamCfg.m_sFocParamCfg.fAtoBw = float.Parse(textBox_AtoBw.Text);

            //IPDAlign
            m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn = (byte)comboBox_RPDAlign.SelectedIndex;
            // Each radio group is mapped by independent ifs with no else. The field takes the code
            // of whichever button is checked, for example p18 gives 0x02, and keeps its previous
            // value if none is checked.
            if (radioBtn_AlignDuty_p6.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 0x00;
            if (radioBtn_AlignDuty_p12.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 0x01;
            if (radioBtn_AlignDuty_p18.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 0x02;
            if (radioBtn_AlignDuty_p24.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 0x03;
            // The same pattern applies here: 04s → 0x00, 08s → 0x01, 12s → 0x02, 16s → 0x03.
            if (radioBtn_AlignTime_04s.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 0x00;
            if (radioBtn_AlignTime_08s.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 0x01;
            if (radioBtn_AlignTime_12s.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 0x02;
            if (radioBtn_AlignTime_16s.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 0x03;
            // Two-state options use if/else, so any IsChecked value other than true (false or
            // null) yields 0x01.
            if (radioBtn_RPD10_6us.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD10 = 0x00;
            else
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD10 = 0x01;
            if (radioBtn_RPD11_2us.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD11 = 0x00;
            else
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD11 = 0x01;


            // byte.Parse accepts only whole numbers from 0 to 255; text such as "12.0" or "300"
            // throws.
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD12 = byte.Parse(textBlock_RPD12.Text);
            if (radioBtn_RPD20_6us.IsChecked == true)
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD20 = 0x00;
            else
                m_sMotorParamCfg.m_sIpdAlignCfg.byRPD20 = 0x01;

            // byRPD21 comes from a text block, just as byRPD12 does, rather than from a radio pair
            // like byRPD20.
            m_sMotorParamCfg.m_sIpdAlignCfg.byRPD21 = byte.Parse(textBlock_RPD21.Text);


            //Start
            m_sMotorParamCfg.m_sStartCfg.byControlMode = (byte)comboBox_ContrlMode.SelectedIndex;
            // This field is not involved in the curve branch below. That branch depends only on
            // byControlMode, which is set on the line above.
            m_sMotorParamCfg.m_sStartCfg.fStartCurrent = float.Parse(textBox_StartCurrent.Text);
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx = byte.Parse(textBlock_EFreQAcc.Text);
            m_sMotorParamCfg.m_sStartCfg.fFocEfreqMinx = float.Parse(textBlock_EFreQMin.Text);
            // The hold multiplier buttons map in order: 1x → 0x00, 2x → 0x01, 4x → 0x02, 8x →
            // 0x03.
            if (radioButton_EFreQHold_1x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold = 0x00;
            if (radioButton_EFreQHold_2x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold = 0x01;
            if (radioButton_EFreQHold_4x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold = 0x02;
            if (radioButton_EFreQHold_8x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold = 0x03;
            // The codes do not follow button order. 0x gives 0x03, while 1x, 2x and 4x give 0x00,
            // 0x01 and 0x02.
            if (radioButton_CloSpeed_0x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 0x03;
            if (radioButton_CloSpeed_1x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 0x00;
            if (radioButton_CloSpeed_2x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 0x01;
            if (radioButton_CloSpeed_4x.IsChecked == true)
                m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 0x02;


            //Run
            if (radioButton_StaIncTime_1s.IsChecked == true)
                m_sMotorParamCfg.m_sRunCfg.byStaIncTime = 0x00;
            // Like the other groups, if no time is checked the previous byStaIncTime is kept. The
            // code order here is 1s → 0x00 up to 6s → 0x03.
            if (radioButton_StaIncTime_2s.IsChecked == true)
                m_sMotorParamCfg.m_sRunCfg.byStaIncTime = 0x01;
            if (radioButton_StaIncTime_4s.IsChecked == true)
                m_sMotorParamCfg.m_sRunCfg.byStaIncTime = 0x02;
            if (radioButton_StaIncTime_6s.IsChecked == true)
                m_sMotorParamCfg.m_sRunCfg.byStaIncTime = 0x03;

            // Both increments are parsed from text blocks and must fit in a byte.
            m_sMotorParamCfg.m_sRunCfg.byStbInc = byte.Parse(textBlock_StbInc.Text);
            m_sMotorParamCfg.m_sRunCfg.byStaInc = byte.Parse(textBlock_StaInc.Text);

            // The PI gains are parsed as culture-dependent floats. Negative or zero values pass
            // through unchecked.
            m_sMotorParamCfg.m_sRunCfg.fDqKp = float.Parse(textBox_DQKp.Text);
            m_sMotorParamCfg.m_sRunCfg.fDqKi = float.Parse(textBox_DQKi.Text);
            m_sMotorParamCfg.m_sRunCfg.fWKp = float.Parse(textBox_WKp.Text);
            m_sMotorParamCfg.m_sRunCfg.fWKi = float.Parse(textBox_WKi.Text);
            // byWoutMax is a byte, so the text must be 0–255.
            m_sMotorParamCfg.m_sRunCfg.byWoutMax = byte.Parse(textBox_WOutMax.Text);

            // The speed control mode index is captured once here. It is used both for the branch
            // below and for bySpdCtrlMd in the Other group, so the two always agree.
            byte byItem = (byte)comboBox_SpdCtrlMD.SelectedIndex;
            // The PWM on/off hysteresis radio pair is written to only one of two fields, depending
            // on the mode. The field for the other mode keeps its old value.
            if (byItem == SpdCtrlM_CLOCK)
            {
                // Used only when the selected mode equals SpdCtrlM_CLOCK.
                if (radioButton_PwmOnOffhys0.IsChecked == true)
                    m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhysClk = 0x00;
                else
                    m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhysClk = 0x01;
            }
            else
            {
                // Used for every mode index other than SpdCtrlM_CLOCK, including the 255 produced
                // when nothing is selected.
                if (radioButton_PwmOnOffhys0.IsChecked == true)
                    m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhys = 0x00;
                else
                    m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhys = 0x01;
            }
            // Although it sits under the run settings, this flag is stored in the wind-handling
            // config.
            if (radioBtn_RsdDis.IsChecked == true)
                m_sMotorParamCfg.m_sWindHandleCfg.byRsdEn = 0x00;
            else
                m_sMotorParamCfg.m_sWindHandleCfg.byRsdEn = 0x01;


            //WindHandle
            m_sMotorParamCfg.m_sWindHandleCfg.byStaticSpeed = byte.Parse(textBlock_StaticSpeed.Text);
            // The reverse brake speed shares the byte range 0–255 with the static speed above.
            m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = byte.Parse(textBlock_ReverseBrakeSpeed.Text);
            // Mapping: 1x → 0x00, 2x → 0x01, 4x → 0x02, 8x → 0x03. The value is unchanged if none
            // is checked.
            if (radioBtn_ForwardStaSpeed_1x.IsChecked == true)
                m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed = 0x00;
            if (radioBtn_ForwardStaSpeed_2x.IsChecked == true)
                m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed = 0x01;
            if (radioBtn_ForwardStaSpeed_4x.IsChecked == true)
                m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed = 0x02;
            if (radioBtn_ForwardStaSpeed_8x.IsChecked == true)
                m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed = 0x03;


            //Protect
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = (byte)comboBox_FaultRestoreTimes.SelectedIndex;
            // Each lock option is an independent enable bit. Only the Dis button being checked
            // gives 0x00.
            if (radioBtn_Lock0Dis.IsChecked == true)
                m_sMotorParamCfg.m_sProtectCfg.byLock0 = 0x00;
            else
                m_sMotorParamCfg.m_sProtectCfg.byLock0 = 0x01;
            if (radioBtn_Lock1Dis.IsChecked == true)
                m_sMotorParamCfg.m_sProtectCfg.byLock1 = 0x00;
            else
                m_sMotorParamCfg.m_sProtectCfg.byLock1 = 0x01;
            if (radioBtn_Lock2Dis.IsChecked == true)
                m_sMotorParamCfg.m_sProtectCfg.byLock2 = 0x00;
            else
                m_sMotorParamCfg.m_sProtectCfg.byLock2 = 0x01;
            // The loss-of-phase enable follows the same Dis → 0x00, otherwise 0x01 rule.
            if (radioBtn_LossPhaseDis.IsChecked == true)
                m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = 0x00;
            else
                m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = 0x01;

            // The minimum and maximum lock speeds are parsed separately. Nothing here enforces
            // that the minimum is below the maximum.
            m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed = ushort.Parse(textBox_LockMinSpeed.Text);
            m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed = ushort.Parse(textBox_LockMaxSpeed.Text);
            // The threshold is a byte, while fLockEmf on the next line is a culture-dependent
            // float.
            m_sMotorParamCfg.m_sProtectCfg.byLockEmfThd = byte.Parse(textBlock_LockEmfThd.Text);
            m_sMotorParamCfg.m_sProtectCfg.fLockEmf = float.Parse(TextBox_LockEmf.Text);
            m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent = float.Parse(textBox_LPNorhCur.Text);


            //Other
            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = byItem;
            // Note the naming: the PwmOffDis button gives 0x00 for the field named byPwmOffDis.
            if (radioBtn_PwmOffDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 0x01;
            if (radioBtn_PwmRevDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0x01;
            if (radioBtn_QuickStaDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byQuickSta = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byQuickSta = 0x01;
            if (radioBtn_CurveSpdDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 0x01;

            // The multiplier and divider are stored as raw combo indices, not as the numbers shown
            // in the lists.
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = (byte)comboBox_FgMul.SelectedIndex;
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = (byte)comboBox_FgDiv.SelectedIndex;
            if (radioBtn_FgIdleSetDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byFgIdleSet = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byFgIdleSet = 0x01;
            if (radioBtn_FgSetDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byFgSet = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byFgSet = 0x01;
            if (radioBtn_FgRdDis.IsChecked == true)
                m_sMotorParamCfg.m_sOhterCfg.byFgRd = 0x00;
            else
                m_sMotorParamCfg.m_sOhterCfg.byFgRd = 0x01;

            // The start clock is also a raw selected index, with the same 255 result when nothing
            // is selected.
            m_sMotorParamCfg.m_sOhterCfg.byStartClk = (byte)comboBox_StartClk.SelectedIndex;


            //Extend
            m_sMotorParamCfg.m_sExtendCfg.bySpeedVSet = (byte)comboBox_SpeedVSet.SelectedIndex;
            // The reference codes are not in voltage order: 45V → 0x00, 50V → 0x01, 30V → 0x02,
            // 40V → 0x03.
            if (radioBtn_45V.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byVRefSel = 0x00;
            if (radioBtn_50V.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byVRefSel = 0x01;
            if (radioBtn_30V.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byVRefSel = 0x02;
            if (radioBtn_40V.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byVRefSel = 0x03;

            // ushort.Parse limits the speed to 0–65535.
            m_sMotorParamCfg.m_sExtendCfg.wLimitSpeed = ushort.Parse(textBox_LimitSpeed.Text);
            // This is a separate radio group from the alignment times, with the same 0x00–0x03
            // mapping for 04s to 16s.
            if (radioBtn_04s.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel = 0x00;
            if (radioBtn_08s.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel = 0x01;
            if (radioBtn_12s.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel = 0x02;
            if (radioBtn_16s.IsChecked == true)
                m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel = 0x03;


            //CURVE
            m_sMotorParamCfg.m_sTargetSpdCurve.byXON0 = byte.Parse(textBox_XON0.Text);
            // The X points are bytes, so each must be 0–255.
            m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON = byte.Parse(textBox_XON.Text);
            // This must stay after the Start group, because it reads the control mode written
            // there. Moving it earlier would branch on the previous mode.
            byte byCtrMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;
            // The same two text boxes mean different things per mode. Mode 2 parses them as ushort
            // speeds, mode 1 as float currents, and any other mode falls back to m_byPreCtrlMode.
            // For example, "12.5" is accepted in mode 1 but throws in mode 2.
            if (byCtrMode == 0x02)
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed = ushort.Parse(textBox_MinSpeed.Text);
                m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed = ushort.Parse(textBox_MaxSpeed.Text);
            }
            else if (byCtrMode == 0x01)
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent = (float.Parse(textBox_MinSpeed.Text));
                m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent = (float.Parse(textBox_MaxSpeed.Text));
            }
            else
            {
                // byPreCtrlMode is written only in this fallback branch. In modes 1 and 2 it keeps
                // whatever value it had.
                m_sMotorParamCfg.m_sTargetSpdCurve.byPreCtrlMode = m_byPreCtrlMode;
                // A previous mode of 2 means speeds. Any other previous mode, including 1 and 0,
                // is treated as current.
                if (m_byPreCtrlMode == 0x02)
                {
                    m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed = ushort.Parse(textBox_MinSpeed.Text);
                    m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed = ushort.Parse(textBox_MaxSpeed.Text);
                }
                else
                {
                    m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent = (float.Parse(textBox_MinSpeed.Text));
                    m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent = (float.Parse(textBox_MaxSpeed.Text));
                }
            }



            // The Y max selection comes from a text block and must parse as a byte.
            m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel = byte.Parse(textBlock_YMaxSel.Text);
            // The enable is 0x00 only when the Dis button is checked.
            if (radioBtn_PwmX98Dis.IsChecked == true)
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 0x00;
            else
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 0x01;

            // The Y points at ON, 25, 50 and 75 are all bytes (0–255). Their ordering is not
            // checked here.
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON = byte.Parse(textBox_YON.Text);
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_25 = byte.Parse(textBox_Y25.Text);
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_50 = byte.Parse(textBox_Y50.Text);
            m_sMotorParamCfg.m_sTargetSpdCurve.byY_75 = byte.Parse(textBox_Y75.Text);



            //ADDRESS
            // Parsed as hexadecimal, so "1F" gives 31. Text above FF throws OverflowException.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = Convert.ToByte(textBox_SlvID.Text, 16);

            // UID1 uses the same base-16 parsing as the slave ID, while bySpdCtrl on the next line
            // is parsed as decimal. For example, "10" gives 16 here but 10 there.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = Convert.ToByte(textBox_UID1.Text, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byte.Parse(textBox_SpdCtrl.Text);

            // The debug, direction and PWM enables each map their Dis button to 0x00 and anything
            // else to 0x01.
            if (radioBtn_SPIDebugDis.IsChecked == true)
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = 0x00;
            else
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = 0x01;
            if (radioBtn_MotorDirDis.IsChecked == true)
                m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = 0x00;
            else
                m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = 0x01;
            if (radioBtn_PwmDis.IsChecked == true)
                m_sMotorParamCfg.m_sUserStatusInfoCfg.byPwmEn = 0x00;
            else
                m_sMotorParamCfg.m_sUserStatusInfoCfg.byPwmEn = 0x01;

            // The two FOC debug selections are stored as raw combo indices.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = (byte)comboBox_FocDebug12.SelectedIndex;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = (byte)comboBox_FocDebug34.SelectedIndex;


            //on/off test
            if (checkBox_EnNewOnOffTest.IsChecked == true)
            {
                // The on/off test fields are written only when the checkbox is checked. Otherwise
                // they keep their previous values. Base 10 means "12" gives 12, and values above
                // 255 throw OverflowException.
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = Convert.ToByte(textBox_StartDuty.Text, 10);

                // The durations use the same decimal byte conversion as the duties.
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = Convert.ToByte(textBox_StartDurationTime.Text, 10);

                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = Convert.ToByte(textBox_StopDuty.Text, 10);

                // The stop duration follows the same 0–255 decimal rule.
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = Convert.ToByte(textBox_StopDurationTime.Text, 10);

                // The cycle count allows 0–65535.
                m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = Convert.ToUInt16(textBox_TotalOnOffCnt.Text, 10);
            }

            // Reached only when every parse succeeded and every field has been written.
            return true;
        }

        /// <summary>
        /// sliders 相关操作
        /// </summary>
        public void InitSliderTicks(Slider slider, string strValPrefix)
        {
            // The old ticks are cleared before any lookups, so if a resource lookup throws, the
            // slider is left with no ticks rather than stale ones.
            slider.Ticks = null;
            double dbMin = 0, dbMax = 0;
            // us starts at 0, so the first index lookup below reads the entry for index 0.
            ushort us = 0;

            DoubleCollection collection = new DoubleCollection();
            string strItemName = strValPrefix + "Cnt";
            // FindResource throws when the key is missing, and the cast requires the resource to
            // be a string.
            string strRes = (string)FindResource(strItemName);
            // Worked example: if prefix + "Cnt" holds "5", the minimum comes from prefix + "0" and
            // the maximum from prefix + "4".
            ushort tickCnt = ushort.Parse(strRes);

            strItemName = strValPrefix + us;
            strRes = (string)FindResource(strItemName);
            dbMin = Double.Parse(strRes);

            // With a count of 0, the ushort subtraction wraps to 65535, and that key is looked up.
            us = (ushort)(tickCnt - 1);
            strItemName = strValPrefix + us;
            strRes = (string)FindResource(strItemName);
            dbMax = Double.Parse(strRes);

            // The range always comes from the first and last resource entries, even for the
            // prefixes whose ticks are generated below.
            slider.Minimum = dbMin;
            slider.Maximum = dbMax;
            for (us = 0; us < tickCnt; us++)
            {
                // For these prefixes the ticks are just the indices 0 to Cnt−1 instead of resource
                // values. For example, a count of 4 gives ticks 0, 1, 2, 3.
                if ((strValPrefix.CompareTo("Cfg_RunWoutMax") == 0) ||
                    (strValPrefix.CompareTo("Cfg_UserCfgSpdCtrl") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgXON0") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgXON") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgYON") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgY25") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgY50") == 0) ||
                    (strValPrefix.CompareTo("Cfg_CurveCfgY75") == 0))
                {
                    strRes = us.ToString();
                }
                else
                {
                    // For all other prefixes, every tick needs its own string resource from index
                    // 0 to Cnt−1.
                    strItemName = strValPrefix + us;
                    strRes = (string)FindResource(strItemName);
                }
                // Double.Parse uses the current culture, so the resource strings must use the
                // locale's decimal separator.
                collection.Add(Double.Parse(strRes));
            }
            // The collection is assigned only after all ticks have been built.
            slider.Ticks = collection;
            // Every slider initialised this way gets a red foreground.
            slider.Foreground = System.Windows.Media.Brushes.Red;
        }
    }
}
