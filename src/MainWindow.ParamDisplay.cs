/*
 * Copies the motor parameter set held in m_sMotorParamCfg into the controls of the configuration
 * window, and clears the cached runtime status readings. HandleParamDisplay walks the
 * sub-configurations in a fixed order: hardware, FOC, IPD alignment, start, run, wind handling,
 * protection, other, extended, target speed curve, user status and on/off test. It turns each
 * stored byte, word or float into text, a combo box selection or a checked radio button, and calls
 * display helpers for the dependent parts of the page. UpdateUserConfigToUI raises
 * m_byIsLoadDefault, runs that display pass and then calls InitStatusReg.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

using System.Windows.Threading;
using Microsoft.Win32;

using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.POIFS.FileSystem;


namespace IxbeZo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Function: 处理参数显示
        /// Parameters: []
        /// Return: 0
        /// </summary>
        /// <returns></returns>
        private int HandleParamDisplay()
        {
            // motorparamword is only used near the end of the method, to hold the hex text of
            // bySlaveId and then UID1 before each string is copied into two text boxes.
            string motorparamword = null;
            // 基本参数处理
            textBox_JiDuiShu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu.ToString();
            // Resistance and sampling resistance use default float formatting, while inductance
            // and back-EMF on the next lines use a fixed seven-decimal format.
            textBox_DianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu.ToString();
            // F07 always prints seven decimals, so 0.0000012 shows as "0.0000012". Default float
            // ToString would switch to exponent form for values this small, giving "1.2E-06".
            // Digits past the seventh decimal are rounded away.
            textBox_DianGan.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan.ToString("F07");
            textBox_FanDianDongShi.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi.ToString("F07");
            textBox_CaiYandDianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu.ToString();
            // Items are added in resource order so that each item's index equals the stored code.
            // The SelectedIndex assignment after the adds depends on this order.
            comboBox_FanDaBeiShu.Items.Add(FindResource("FanDaBeiShu1").ToString());
            comboBox_FanDaBeiShu.Items.Add(FindResource("FanDaBeiShu2").ToString());
            comboBox_FanDaBeiShu.Items.Add(FindResource("FanDaBeiShu3").ToString());
            comboBox_FanDaBeiShu.Items.Add(FindResource("FanDaBeiShu4").ToString());
            // The stored byte is used directly as the index, so byFanDaBeiShu 2 selects the third
            // item added above.
            comboBox_FanDaBeiShu.SelectedIndex = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;

            comboBox_SMPMode.Items.Add(FindResource("Cfg_FocSmpMode0").ToString());
            comboBox_SMPMode.Items.Add(FindResource("Cfg_FocSmpMode1").ToString());
            comboBox_SMPMode.Items.Add(FindResource("Cfg_FocSmpMode2").ToString());
            // Only three SMP mode items exist, at indexes 0 to 2. A stored 3 is shifted down to
            // index 2, so codes 2 and 3 both select the third item, while codes 0 and 1 map
            // straight through.
            if (m_sMotorParamCfg.m_sFocParamCfg.bySMPMode == 3)
                comboBox_SMPMode.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.bySMPMode - 1;
            else
                comboBox_SMPMode.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.bySMPMode;

            // byBitFlag and strValue are scratch locals reused by every radio group and slider
            // block below.
            byte byBitFlag;
            string strValue;

            // Two-state flags follow one rule throughout the method: 0 checks the Dis button and
            // any nonzero value checks the En button. A stored 2 or 255 therefore still shows as
            // enabled.
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.byStaTsam0En;
            if (byBitFlag == 0) radioButton_staTsam0_Dis.IsChecked = true;
            else radioButton_staTsam0_En.IsChecked = true;

            //处理PLLSMO
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.byPllSmoEn;
            if (byBitFlag == 0) radioButton_PllSmo_Dis.IsChecked = true;
            else radioButton_PllSmo_En.IsChecked = true;

            //处理StaPll
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.byStaPllEn;
            if (byBitFlag == 0) radioButton_StaPll_Dis.IsChecked = true;
            else radioButton_StaPll_En.IsChecked = true;

            //处理Seg7En
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.bySeg7En;
            if (byBitFlag == 0) radioButton_Seg7En_Dis.IsChecked = true;
            else radioButton_Seg7En_En.IsChecked = true;

            //处理Sta7Seg
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.bySta7SegEn;
            if (byBitFlag == 0) radioButton_Sta7Seg_Dis.IsChecked = true;
            else radioButton_Sta7Seg_En.IsChecked = true;

            //处理ATAN
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.byAtanEn;
            if (byBitFlag == 0) radioButton_Atan_Dis.IsChecked = true;
            else radioButton_Atan_En.IsChecked = true;

            //处理Sta_Sin
            byBitFlag = m_sMotorParamCfg.m_sFocParamCfg.byStaSin;
            if (byBitFlag == 0) radioButton_StaSin_Dis.IsChecked = true;
            else radioButton_StaSin_En.IsChecked = true;
            // Each slider block calls InitSliderTicks with the slider and a key string, then shows
            // the stored value as text in the neighbouring text block. The slider's own Value is
            // not assigned in this method.
            strValue = "Cfg_FocFreqBase";
            InitSliderTicks(slider_BaseFreq, strValue);
            txtBlock_BaseFreq.Text = m_sMotorParamCfg.m_sFocParamCfg.wFreqBase.ToString();

            strValue = "Cfg_FocSampleTime";
            InitSliderTicks(slider_SampleTime, strValue);
            txtBlock_SampleTime.Text = m_sMotorParamCfg.m_sFocParamCfg.bySampleTime.ToString();

            strValue = "Cfg_FocSPDBw";
            InitSliderTicks(slider_SPDBw, strValue);
            txtBlock_SpdBw.Text = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw.ToString();

            strValue = "Cfg_FocEBwMode";
            InitSliderTicks(slider_EBWMode, strValue);
            txtBlock_EBwMode.Text = m_sMotorParamCfg.m_sFocParamCfg.byEbwMode.ToString();

            strValue = "Cfg_FocLeadAngleSet";
            InitSliderTicks(slider_LeadAngle, strValue);
            // fLeadAngleSet is a float shown with default formatting, unlike the integer fields in
            // the other slider blocks.
            txtBlock_LeadAngle.Text = m_sMotorParamCfg.m_sFocParamCfg.fLeadAngleSet.ToString();
            strValue = "Cfg_FocEknum";
            InitSliderTicks(slider_EKNum, strValue);
            txtBlock_EKNum.Text = m_sMotorParamCfg.m_sFocParamCfg.byEkNum.ToString();
            // EBw and AtoBw have no slider; only their text boxes are filled.
            textBox_EBw.Text = m_sMotorParamCfg.m_sFocParamCfg.wEbw.ToString();
            textBox_AtoBw.Text = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw.ToString();

            comboBox_RPDAlign.Items.Add(FindResource("Cfg_AlignIPDEn0").ToString());
            comboBox_RPDAlign.Items.Add(FindResource("Cfg_AlignIPDEn1").ToString());
            comboBox_RPDAlign.Items.Add(FindResource("Cfg_AlignIPDEn2").ToString());
            comboBox_RPDAlign.Items.Add(FindResource("Cfg_AlignIPDEn3").ToString());
            // byRpdAlignEn selects one of the four alignment items by index. The same value is
            // passed to HandleAlignDisplay once all alignment controls are set.
            comboBox_RPDAlign.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn;

            // Four-way radio groups pick the first three buttons for codes 0, 1 and 2. Every other
            // value, 3 and above, falls through to the last button.
            byBitFlag = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty;
            if (byBitFlag == 0) radioBtn_AlignDuty_p6.IsChecked = true;
            else if (byBitFlag == 1) radioBtn_AlignDuty_p12.IsChecked = true;
            else if (byBitFlag == 2) radioBtn_AlignDuty_p18.IsChecked = true;
            else radioBtn_AlignDuty_p24.IsChecked = true;

            byBitFlag = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime;
            if (byBitFlag == 0) radioBtn_AlignTime_04s.IsChecked = true;
            else if (byBitFlag == 1) radioBtn_AlignTime_08s.IsChecked = true;
            else if (byBitFlag == 2) radioBtn_AlignTime_12s.IsChecked = true;
            else radioBtn_AlignTime_16s.IsChecked = true;

            byBitFlag = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD10;
            // For byRPD10, 0 selects the 6us button and any nonzero value selects the 4us button.
            if (byBitFlag == 0) radioBtn_RPD10_6us.IsChecked = true;
            else radioBtn_RPD10_4us.IsChecked = true;

            byBitFlag = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD11;
            // For byRPD11, 0 selects the 2us button and any nonzero value selects the 4us button.
            if (byBitFlag == 0) radioBtn_RPD11_2us.IsChecked = true;
            else radioBtn_RPD11_4us.IsChecked = true;
            strValue = "Cfg_AlignRPD1";
            InitSliderTicks(slider_RPD12, strValue);
            textBlock_RPD12.Text = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD12.ToString();

            byBitFlag = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD20;
            if (byBitFlag == 0) radioBtn_RPD20_6us.IsChecked = true;
            else radioBtn_RPD20_4us.IsChecked = true;
            strValue = "Cfg_AlignRPD2";
            InitSliderTicks(slider_RPD21, strValue);
            textBlock_RPD21.Text = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD21.ToString();
            // HandleAlignDisplay runs only after every alignment control above has been filled. It
            // receives the same byRpdAlignEn that selected comboBox_RPDAlign, so it works from the
            // mode just shown in that combo box.
            HandleAlignDisplay(m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn);
            comboBox_ContrlMode.Items.Add(FindResource("Cfg_RunControlMode0").ToString());
            comboBox_ContrlMode.Items.Add(FindResource("Cfg_RunControlMode1").ToString());
            comboBox_ContrlMode.Items.Add(FindResource("Cfg_RunControlMode2").ToString());
            // byControlMode indexes the three control-mode items. The same byte is later passed to
            // HandleCurveCfgSpeedDisplay.
            comboBox_ContrlMode.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byControlMode;
            textBox_StartCurrent.Text = m_sMotorParamCfg.m_sStartCfg.fStartCurrent.ToString();
            strValue = "Cfg_StartEfreqAcc";
            InitSliderTicks(slider_EFreQAcc, strValue);
            textBlock_EFreQAcc.Text = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx.ToString();

            strValue = "Cfg_StartEfreqMin";
            InitSliderTicks(slider_EFreQMin, strValue);
            // fFocEfreqMinx is a float and is shown with default formatting.
            textBlock_EFreQMin.Text = m_sMotorParamCfg.m_sStartCfg.fFocEfreqMinx.ToString();

            byBitFlag = m_sMotorParamCfg.m_sStartCfg.byCloSpeed;
            // In this group the fallback button for codes 3 and above is radioButton_CloSpeed_0x.
            // Codes 0, 1 and 2 select the 1x, 2x and 4x buttons.
            if (byBitFlag == 0) radioButton_CloSpeed_1x.IsChecked = true;
            else if (byBitFlag == 1) radioButton_CloSpeed_2x.IsChecked = true;
            else if (byBitFlag == 2) radioButton_CloSpeed_4x.IsChecked = true;
            else radioButton_CloSpeed_0x.IsChecked = true;

            byBitFlag = m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold;
            if (byBitFlag == 0) radioButton_EFreQHold_1x.IsChecked = true;
            else if (byBitFlag == 1) radioButton_EFreQHold_2x.IsChecked = true;
            else if (byBitFlag == 2) radioButton_EFreQHold_4x.IsChecked = true;
            else radioButton_EFreQHold_8x.IsChecked = true;

            // This group is the first one read from the run config. Its fallback for codes 3 and
            // above is the 6s button.
            byBitFlag = m_sMotorParamCfg.m_sRunCfg.byStaIncTime;
            if (byBitFlag == 0) radioButton_StaIncTime_1s.IsChecked = true;
            else if (byBitFlag == 1) radioButton_StaIncTime_2s.IsChecked = true;
            else if (byBitFlag == 2) radioButton_StaIncTime_4s.IsChecked = true;
            else radioButton_StaIncTime_6s.IsChecked = true;

            strValue = "Cfg_RunStbInc";
            InitSliderTicks(slider_StbInc, strValue);
            textBlock_StbInc.Text = m_sMotorParamCfg.m_sRunCfg.byStbInc.ToString();

            strValue = "Cfg_RunStaInc";
            InitSliderTicks(slider_StaInc, strValue);
            textBlock_StaInc.Text = m_sMotorParamCfg.m_sRunCfg.byStaInc.ToString();

            // The four PI gains are floats written with default formatting and have no slider.
            textBox_DQKp.Text = m_sMotorParamCfg.m_sRunCfg.fDqKp.ToString();
            textBox_DQKi.Text = m_sMotorParamCfg.m_sRunCfg.fDqKi.ToString();
            textBox_WKp.Text = m_sMotorParamCfg.m_sRunCfg.fWKp.ToString();
            textBox_WKi.Text = m_sMotorParamCfg.m_sRunCfg.fWKi.ToString();

            // 处理PwmOnOffhys
            if (m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd == SpdCtrlM_CLOCK)
                byBitFlag = m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhysClk;
            else
                byBitFlag = m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhys;

            // byBitFlag comes from byPwmOnoffhysClk when the other-config bySpdCtrlMd equals
            // SpdCtrlM_CLOCK, and from byPwmOnoffhys otherwise. The same two radio buttons
            // therefore show whichever stored flag matches the current speed control mode.
            if (byBitFlag == 0) radioButton_PwmOnOffhys0.IsChecked = true;
            else radioButton_PwmOnOffhys1.IsChecked = true;

            strValue = "Cfg_RunWoutMax";
            InitSliderTicks(slider_WOutMax, strValue);
            // Unlike most slider blocks, this value goes into a text box rather than a text block.
            textBox_WOutMax.Text = m_sMotorParamCfg.m_sRunCfg.byWoutMax.ToString();

            // byWoutMax is widened to ushort for HandleWOutMaxDisplay. A byte always fits, so a
            // stored 200 is passed as 200.
            ushort u16Speed = m_sMotorParamCfg.m_sRunCfg.byWoutMax;
            HandleWOutMaxDisplay(u16Speed);

            // 处理特殊参数
            byBitFlag = m_sMotorParamCfg.m_sWindHandleCfg.byRsdEn;
            // Wind handling starts here. byRsdEn follows the 0 or nonzero flag rule.
            if (byBitFlag == 0) radioBtn_RsdDis.IsChecked = true;
            else radioBtn_RsdEn.IsChecked = true;
            strValue = "Cfg_WindStaticSpeed";
            InitSliderTicks(slider_StaticSpeed, strValue);
            textBlock_StaticSpeed.Text = m_sMotorParamCfg.m_sWindHandleCfg.byStaticSpeed.ToString();

            // 处理ForwardStaSpeed
            byBitFlag = m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed;
            // Codes 0, 1 and 2 select the 1x, 2x and 4x buttons, and any larger code selects 8x.
            if (byBitFlag == 0) radioBtn_ForwardStaSpeed_1x.IsChecked = true;
            else if (byBitFlag == 1) radioBtn_ForwardStaSpeed_2x.IsChecked = true;
            else if (byBitFlag == 2) radioBtn_ForwardStaSpeed_4x.IsChecked = true;
            else radioBtn_ForwardStaSpeed_8x.IsChecked = true;

            strValue = "Cfg_WindRevBrakeSpeed";
            InitSliderTicks(slider_ReverseBrakeSpeed, strValue);
            textBlock_ReverseBrakeSpeed.Text = m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed.ToString();

            // 处理保护参数
            comboBox_FaultRestoreTimes.Items.Add(FindResource("Cfg_PtFaultRestoreTimes0").ToString());
            comboBox_FaultRestoreTimes.Items.Add(FindResource("Cfg_PtFaultRestoreTimes1").ToString());
            comboBox_FaultRestoreTimes.Items.Add(FindResource("Cfg_PtFaultRestoreTimes2").ToString());
            comboBox_FaultRestoreTimes.Items.Add(FindResource("Cfg_PtFaultRestoreTimes3").ToString());
            // byFaultRecovTimes indexes the four restore-count items added just above.
            comboBox_FaultRestoreTimes.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes;

            // 处理Lock0
            byBitFlag = m_sMotorParamCfg.m_sProtectCfg.byLock0;
            // The lock and loss-phase flags below are each read from the protection config with
            // the 0 or nonzero rule.
            if (byBitFlag == 0) radioBtn_Lock0Dis.IsChecked = true;
            else radioBtn_Lock0En.IsChecked = true;

            // 处理Lock1
            byBitFlag = m_sMotorParamCfg.m_sProtectCfg.byLock1;
            if (byBitFlag == 0) radioBtn_Lock1Dis.IsChecked = true;
            else radioBtn_Lock1En.IsChecked = true;

            // 处理Lock2
            byBitFlag = m_sMotorParamCfg.m_sProtectCfg.byLock2;
            if (byBitFlag == 0) radioBtn_Lock2Dis.IsChecked = true;
            else radioBtn_Lock2En.IsChecked = true;

            // 处理LossPhase
            byBitFlag = m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn;
            if (byBitFlag == 0) radioBtn_LossPhaseDis.IsChecked = true;
            else radioBtn_LossPhaseEn.IsChecked = true;
            // wLocMaxSpeed is read into textBox_LockMaxSpeed, and wLockMinSpeed into
            // textBox_LockMinSpeed.
            textBox_LockMinSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed.ToString();
            textBox_LockMaxSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed.ToString();
            textBox_LPNorhCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent.ToString();
            strValue = "Cfg_PtLockEmfThd";
            InitSliderTicks(slider_LockEmfThd, strValue);
            textBlock_LockEmfThd.Text = m_sMotorParamCfg.m_sProtectCfg.byLockEmfThd.ToString();
            strValue = "Cfg_PtLockEmf";
            InitSliderTicks(slider_LockEmf, strValue);
            // fLockEmf is a float and goes into a text box. The neighbouring threshold
            // byLockEmfThd goes into a text block.
            TextBox_LockEmf.Text = m_sMotorParamCfg.m_sProtectCfg.fLockEmf.ToString();

            comboBox_SpdCtrlMD.Items.Add(FindResource("Cfg_OtherSpdCtrlMD0").ToString());
            comboBox_SpdCtrlMD.Items.Add(FindResource("Cfg_OtherSpdCtrlMD1").ToString());
            comboBox_SpdCtrlMD.Items.Add(FindResource("Cfg_OtherSpdCtrlMD2").ToString());
            comboBox_SpdCtrlMD.Items.Add(FindResource("Cfg_OtherSpdCtrlMD3").ToString());
            // This is the same bySpdCtrlMd that chose the PwmOnOffhys source earlier in the
            // method.
            comboBox_SpdCtrlMD.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;

            // 处理PwmOffEn
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis;
            // The stored field is byPwmOffDis: a 0 checks radioBtn_PwmOffDis and a nonzero value
            // checks radioBtn_PwmOffEn.
            if (byBitFlag == 0) radioBtn_PwmOffDis.IsChecked = true;
            else radioBtn_PwmOffEn.IsChecked = true;

            // 处理PwmRevEn
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;
            if (byBitFlag == 0) radioBtn_PwmRevDis.IsChecked = true;
            else radioBtn_PwmRevEn.IsChecked = true;

            // 处理QuickSta
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byQuickSta;
            if (byBitFlag == 0) radioBtn_QuickStaDis.IsChecked = true;
            else radioBtn_QuickStaEn.IsChecked = true;

            // 处理CurveEnSpd
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd;
            if (byBitFlag == 0) radioBtn_CurveSpdDis.IsChecked = true;
            else radioBtn_CurveSpdEn.IsChecked = true;

            // 处理StartClk
            comboBox_StartClk.Items.Add(FindResource("Cfg_OtherStartClk0").ToString());
            comboBox_StartClk.Items.Add(FindResource("Cfg_OtherStartClk1").ToString());
            comboBox_StartClk.Items.Add(FindResource("Cfg_OtherStartClk2").ToString());
            comboBox_StartClk.Items.Add(FindResource("Cfg_OtherStartClk3").ToString());
            // byStartClk, byFgDiv and byFgMul each index four items added in resource order just
            // before them.
            comboBox_StartClk.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byStartClk;

            comboBox_FgDiv.Items.Add(FindResource("Cfg_OtherFGDiv0").ToString());
            comboBox_FgDiv.Items.Add(FindResource("Cfg_OtherFGDiv1").ToString());
            comboBox_FgDiv.Items.Add(FindResource("Cfg_OtherFGDiv2").ToString());
            comboBox_FgDiv.Items.Add(FindResource("Cfg_OtherFGDiv3").ToString());
            comboBox_FgDiv.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgDiv;

            comboBox_FgMul.Items.Add(FindResource("Cfg_OtherFGMul0").ToString());
            comboBox_FgMul.Items.Add(FindResource("Cfg_OtherFGMul1").ToString());
            comboBox_FgMul.Items.Add(FindResource("Cfg_OtherFGMul2").ToString());
            comboBox_FgMul.Items.Add(FindResource("Cfg_OtherFGMul3").ToString());
            comboBox_FgMul.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgMul;

            // 处理FgIdleSet
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byFgIdleSet;
            if (byBitFlag == 0) radioBtn_FgIdleSetDis.IsChecked = true;
            else radioBtn_FgIdleSetEn.IsChecked = true;

            // 处理FgSet
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byFgSet;
            if (byBitFlag == 0) radioBtn_FgSetDis.IsChecked = true;
            else radioBtn_FgSetEn.IsChecked = true;

            // 处理FgRd
            byBitFlag = m_sMotorParamCfg.m_sOhterCfg.byFgRd;
            if (byBitFlag == 0) radioBtn_FgRdDis.IsChecked = true;
            else radioBtn_FgRdEn.IsChecked = true;

            comboBox_SpeedVSet.Items.Add(FindResource("Cfg_ExtendCfgSpeedVSet0").ToString());
            comboBox_SpeedVSet.Items.Add(FindResource("Cfg_ExtendCfgSpeedVSet1").ToString());
            comboBox_SpeedVSet.Items.Add(FindResource("Cfg_ExtendCfgSpeedVSet2").ToString());
            comboBox_SpeedVSet.Items.Add(FindResource("Cfg_ExtendCfgSpeedVSet3").ToString());
            // bySpeedVSet indexes the four extended speed-setting items.
            comboBox_SpeedVSet.SelectedIndex = m_sMotorParamCfg.m_sExtendCfg.bySpeedVSet;

            // 处理VRefSel
            byBitFlag = m_sMotorParamCfg.m_sExtendCfg.byVRefSel;
            // These buttons are not in voltage order. Codes 0, 1 and 2 select the 45V, 50V and 30V
            // buttons, and any larger code selects 40V.
            if (byBitFlag == 0) radioBtn_45V.IsChecked = true;
            else if (byBitFlag == 1) radioBtn_50V.IsChecked = true;
            else if (byBitFlag == 2) radioBtn_30V.IsChecked = true;
            else radioBtn_40V.IsChecked = true;

            textBox_LimitSpeed.Text = m_sMotorParamCfg.m_sExtendCfg.wLimitSpeed.ToString();
            // UpdateUCGaugeMaxValue receives the text just written, not the numeric wLimitSpeed,
            // so a stored 3000 is passed as "3000".
            UpdateUCGaugeMaxValue(textBox_LimitSpeed.Text);
            // 处理FgTimeSel
            byBitFlag = m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel;
            // Codes 0, 1 and 2 select the 04s, 08s and 12s buttons, and any larger code selects
            // 16s.
            if (byBitFlag == 0) radioBtn_04s.IsChecked = true;
            else if (byBitFlag == 1) radioBtn_08s.IsChecked = true;
            else if (byBitFlag == 2) radioBtn_12s.IsChecked = true;
            else radioBtn_16s.IsChecked = true;

            // The value held in bySpdCtrlMd comes from the start config's byControlMode, the one
            // selected in comboBox_ContrlMode, not from m_sOhterCfg.bySpdCtrlMd.
            byte bySpdCtrlMd = m_sMotorParamCfg.m_sStartCfg.byControlMode;
            // m_byPreCtrlMode is refreshed from the curve config before HandleCurveCfgSpeedDisplay
            // and HandleCtrlModeCurveShow run. Either call that reads the field sees the loaded
            // value rather than one left from an earlier pass.
            m_byPreCtrlMode = m_sMotorParamCfg.m_sTargetSpdCurve.byPreCtrlMode;
            // 处理处理通用的参数目标速度配置
            HandleCurveCfgSpeedDisplay(bySpdCtrlMd);

            strValue = "Cfg_CurveCfgYMaxSel";
            InitSliderTicks(slider_YMaxSel, strValue);
            // byYMaxSel goes into a text block, whereas the curve points below go into text boxes.
            textBlock_YMaxSel.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel.ToString();
            // 处理CurveCfgPwmX98En
            byBitFlag = m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En;
            if (byBitFlag == 0) radioBtn_PwmX98Dis.IsChecked = true;
            else radioBtn_PwmX98En.IsChecked = true;

            strValue = "Cfg_CurveCfgXON0";
            InitSliderTicks(slider_XON0, strValue);
            // The curve points XON0, XON, YON, Y25, Y50 and Y75 each get slider ticks and a text
            // box showing the stored byte.
            textBox_XON0.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byXON0.ToString();
            strValue = "Cfg_CurveCfgXON";
            InitSliderTicks(slider_XON, strValue);
            textBox_XON.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON.ToString();
            strValue = "Cfg_CurveCfgYON";
            InitSliderTicks(slider_YON, strValue);
            textBox_YON.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON.ToString();
            strValue = "Cfg_CurveCfgY25";
            InitSliderTicks(slider_Y25, strValue);
            textBox_Y25.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_25.ToString();
            strValue = "Cfg_CurveCfgY50";
            InitSliderTicks(slider_Y50, strValue);
            textBox_Y50.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_50.ToString();
            strValue = "Cfg_CurveCfgY75";
            InitSliderTicks(slider_Y75, strValue);
            // Y75 is the last curve point filled, so HandleCtrlModeCurveShow, called next, runs
            // with every curve control already holding its loaded value.
            textBox_Y75.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_75.ToString();

            // 根据上次模式，已经选择运行的方式做处理
            HandleCtrlModeCurveShow();

            strValue = "Cfg_UserCfgSpdCtrl";
            InitSliderTicks(slider_SpdCtrl, strValue);
            // bySpdCtrl from the user status config goes into a text box next to its slider.
            textBox_SpdCtrl.Text = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl.ToString();

            // 处理SPIDebug
            byBitFlag = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug;
            // The SPI debug, motor direction and PWM enable flags use the 0 or nonzero rule.
            if (byBitFlag == 0) radioBtn_SPIDebugDis.IsChecked = true;
            else radioBtn_SPIDebugEn.IsChecked = true;

            // 处理MotorDir
            byBitFlag = m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir;
            if (byBitFlag == 0) radioBtn_MotorDirDis.IsChecked = true;
            else radioBtn_MotorDirEn.IsChecked = true;

            // 处理PwmEn
            byBitFlag = m_sMotorParamCfg.m_sUserStatusInfoCfg.byPwmEn;
            if (byBitFlag == 0) radioBtn_PwmDis.IsChecked = true;
            else radioBtn_PwmEn.IsChecked = true;

            comboBox_FocDebug12.Items.Add(FindResource("Cfg_UserCfgFDS000").ToString());
            comboBox_FocDebug12.Items.Add(FindResource("Cfg_UserCfgFDS001").ToString());
            comboBox_FocDebug12.Items.Add(FindResource("Cfg_UserCfgFDS010").ToString());
            comboBox_FocDebug12.Items.Add(FindResource("Cfg_UserCfgFDS011").ToString());
            // byFDS0 and byFDS1 each index four items, one combo box per debug selector.
            comboBox_FocDebug12.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0;

            comboBox_FocDebug34.Items.Add(FindResource("Cfg_UserCfgFDS100").ToString());
            comboBox_FocDebug34.Items.Add(FindResource("Cfg_UserCfgFDS101").ToString());
            comboBox_FocDebug34.Items.Add(FindResource("Cfg_UserCfgFDS110").ToString());
            comboBox_FocDebug34.Items.Add(FindResource("Cfg_UserCfgFDS111").ToString());
            comboBox_FocDebug34.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1;

            // 处理I2C地址
            byte byTemp = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            // X2 gives two uppercase hex digits with a leading zero, so 10 becomes "0x0A". The
            // same string goes into both the display box and the set box.
            motorparamword = string.Format("0x{0:X2}", byTemp);
            textBox_SlvID.Text = motorparamword;
            textBox_SetI2CAddr.Text = motorparamword;

            byTemp = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            // UID1 uses the same two-digit hex format and is also copied into two boxes.
            motorparamword = string.Format("0x{0:X2}", byTemp);
            textBox_UID1.Text = motorparamword;
            textBox_SetChipID.Text = motorparamword;
            // The on/off test durations, duties and total count are written as plain decimal text.
            textBox_StartDuty.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty.ToString();
            textBox_StartDurationTime.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration.ToString();
            textBox_StopDuty.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty.ToString();
            textBox_StopDurationTime.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration.ToString();
            textBox_TotalOnOffCnt.Text = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt.ToString();
            // The test counts as enabled only when byOnOffTestEn is exactly 1. Unlike the radio
            // flags above, a stored 2 is treated as disabled. The same bool sets the check box and
            // is passed to InitOnOffConfig.
            bool bOnOffTestEn = m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn == 1;
            checkBox_EnNewOnOffTest.IsChecked = bOnOffTestEn;
            InitOnOffConfig(bOnOffTestEn);

            ushort u16Temp = 0;
            // The done and fail counters are not read from the configuration. Both boxes are reset
            // to "0" on every display pass.
            textBox_DoneCnt.Text = u16Temp.ToString();
            u16Temp = 0;
            textBox_FailCnt.Text = u16Temp.ToString();
            // Always returns 0; no path in the method reports failure.
            return 0;
        }

        #region 读写操作

        /// <summary>
        /// Function: 根据用户配置参数更新界面
        /// Parameters: []
        /// Return: true成功
        /// </summary>
        /// <returns></returns>
        private bool UpdateUserConfigToUI()
        {
            // The flag is set before any control is filled. Setting SelectedIndex and IsChecked
            // raises WPF selection and check events, so any handler that reads m_byIsLoadDefault
            // already sees 1. InitStatusReg runs only after HandleParamDisplay has finished.
            m_byIsLoadDefault = 1;
            // 根据参数数据配置界面
            HandleParamDisplay();
            // 读寄存器，界面更新

            InitStatusReg();
            // Returns true unconditionally; the return value of HandleParamDisplay is not
            // examined.
            return true;
        }

        #endregion 读写操作

        #region 初始化、消除

        /// <summary>
        /// Function: 清状态寄存器
        /// Parameters: []
        /// Return: 0
        /// </summary>
        /// <returns></returns>
        private int ClearStatusReg()
        {
            // Sets all twenty cached status fields, byte and word, to 0 and does not touch any
            // control.
            m_byMotorStatus = 0;
            m_byFaultStatus = 0;
            m_wRunningSpeed = 0;
            m_wTheta = 0;
            m_wOmega = 0;
            m_wUDCVal = 0;
            m_wWOUTVal = 0;
            m_wUQVal = 0;
            m_wUDVal = 0;
            m_wIA_MaxVal = 0;
            m_wIB_MaxVal = 0;
            m_wIC_MaxVal = 0;
            m_wIA_ARefVal = 0;
            m_wIB_ARefVal = 0;
            m_wIC_ARefVal = 0;
            m_wEmfVal = 0;
            m_wPwmReal = 0;
            m_wIQFDBVal = 0;
            m_wTimArrVal = 0;
            m_wIPDPositionVal = 0;
            // Always returns 0.
            return 0;
        }

        #endregion 初始化、消除
    }
}
