/*
 * Packs the motor configuration held in m_sMotorParamCfg into the byte image m_byEfuseArr, and
 * runs a repeated on/off test of the motor. CaclulateParam reads the settings, turns physical
 * values such as currents, speeds and loop gains into small fixed-point or piecewise codes, and
 * writes them bit by bit into bytes 0 to 39. It also keeps the shunt, gain, reference and
 * speed-base values in fields. DispatcherThread runs on its own thread and splits each test cycle
 * into an on phase and an off phase, starting a timer for each and polling m_bStartFlag and
 * m_bStopFlag. timer_OnTick applies the stop duty and clears m_bStartFlag, the flag the on phase
 * waits for. UpdateCnt runs on the UI thread to show the cycle count and apply the stop duty once
 * the run is complete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using NPOI.HSSF.UserModel;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary> 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns true once all bytes are written. It returns false after a message box if K1, K2
        /// or K3 passes 0x7FFF, and by then bytes 0 to 17 and the derived fields have already been
        /// overwritten. Many one-bit settings are shifted into place without a mask, so each of
        /// them must be 0 or 1 or it spills into the neighbouring bit positions.
        /// </summary>
        private bool CaclulateParam()
       {
            byte bySeg7En = m_sMotorParamCfg.m_sFocParamCfg.bySeg7En;
            byte bySat7SegEn = m_sMotorParamCfg.m_sFocParamCfg.bySta7SegEn;
            byte byStaPllEn = m_sMotorParamCfg.m_sFocParamCfg.byStaPllEn;
            byte byStaTsam0En = m_sMotorParamCfg.m_sFocParamCfg.byStaTsam0En;
            byte byPllSmoEn = m_sMotorParamCfg.m_sFocParamCfg.byPllSmoEn;
            byte bySMPMode = m_sMotorParamCfg.m_sFocParamCfg.bySMPMode;
            byte byRpdAlignEn = m_sMotorParamCfg.m_sIpdAlignCfg.byRpdAlignEn;
            byte byControlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;
            byte bySpdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
            byte byFaultRecovTimes = m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes;
            byte byLossPhaseEn = m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn;
            byte byLock0 = m_sMotorParamCfg.m_sProtectCfg.byLock0;
            byte byLock1 = m_sMotorParamCfg.m_sProtectCfg.byLock1;
            byte byLock2 = m_sMotorParamCfg.m_sProtectCfg.byLock2;
            byte byRsdEn = m_sMotorParamCfg.m_sWindHandleCfg.byRsdEn;
            byte byOcpSel = m_sMotorParamCfg.m_eSpecialRegCfg.byOcpSel;
            byte bySlpDis = m_sMotorParamCfg.m_eSpecialRegCfg.bySlpDis;
            byte byOvpSel = m_sMotorParamCfg.m_eSpecialRegCfg.byOvpSel;
            byte byTsdSel = m_sMotorParamCfg.m_eSpecialRegCfg.byTsdSel;
            byte byDzSet = m_sMotorParamCfg.m_eSpecialRegCfg.byDzSet;
            byte byDpmDis = m_sMotorParamCfg.m_eSpecialRegCfg.byDpmDis;
            byte byOvpDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOvpDis;
            byte byOcpDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOcpDis;
            byte byTsdDis = m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis;
            byte byBootMod = m_sMotorParamCfg.m_eSpecialRegCfg.byBootMod;
            byte byUvloDis = m_sMotorParamCfg.m_eSpecialRegCfg.byUvloDis;
            byte byIdleBrakeEn = m_sMotorParamCfg.m_eSpecialRegCfg.byIdleBrakeEn;
            byte byIsdBrakeEn = m_sMotorParamCfg.m_eSpecialRegCfg.byIsdBrakeEn;
            byte byTSMin = m_sMotorParamCfg.m_eSpecialRegCfg.byTSMin;
            byte byRvsAlignEn = m_sMotorParamCfg.m_eSpecialRegCfg.byRvsAlignEn;
            byte byRvsCutSel = m_sMotorParamCfg.m_eSpecialRegCfg.byRvsCutSel;
            byte byNewSingle = m_sMotorParamCfg.m_eSpecialRegCfg.byNewSingle;
            byte byDigTst = m_sMotorParamCfg.m_eSpecialRegCfg.byDigTst;
            byte byCurveEnSpd = m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd;
            byte byFgIdleSet = m_sMotorParamCfg.m_sOhterCfg.byFgIdleSet;
            byte byFgSet = m_sMotorParamCfg.m_sOhterCfg.byFgSet;
            byte byFgRd = m_sMotorParamCfg.m_sOhterCfg.byFgRd;

            // The reference selection is used twice: as a voltage here and, unmasked, as bits 0–1
            // of byte idx+1. It must therefore fit in two bits.
            byte byptVref = m_sMotorParamCfg.m_sExtendCfg.byVRefSel;
            float fADC_REF = GetAdcRefVoltage(byptVref);

            // 1.732 approximates √3. A 5 V reference, for example, gives 5 × 10 / 1.732 ≈ 28.87,
            // the voltage scale that K2, dminus and for_q divide by.
            float pt_vs_max = (float)(fADC_REF * 10.0f / 1.732);

            byte byFanDaBeiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;
            float fAmpGain = GetAmpGain(byFanDaBeiShu);
           
            //Rshunt
            float fShuntRes = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu;
            // Reference divided by amplifier gain and shunt resistance. For example, 5 V / 10 /
            // 0.1 Ω gives 5. K2, K3, dminus and for_q all scale by this value, so a zero shunt
            // resistance makes it infinite.
            float p_rtoi_gain = fADC_REF / fAmpGain / fShuntRes;

            // These fields keep the hardware scaling for use after this method returns, even when
            // it later returns false.
            m_fHW_RSHUNT = fShuntRes;
            m_fHW_AMPGAIN = fAmpGain;
            m_fHW_ADC_REF = fADC_REF;

            m_byEfuseArr[0] = byOcpSel;
            // Byte 1 holds eight single-bit flags. The sleep disable is bit 7 and the TSD disable
            // is bit 0.
            m_byEfuseArr[1] = (byte)((bySlpDis << 7) + (byOvpSel << 6) + (byTsdSel << 5) + (byDzSet << 4) + (byDpmDis << 3) + (byOvpDis << 2) + (byOcpDis << 1) + byTsdDis);
            m_byEfuseArr[2] = byBootMod;
            // idx is 3, so idx+k is byte 3+k. The last write, idx+36, is byte 39, so m_byEfuseArr
            // must hold at least 40 bytes.
            int idx = 3;
            string strtext = this.textBox_SlvID.Text;
            // The slave ID text is parsed as hexadecimal. Text such as "1G" throws FormatException
            // and "100" throws OverflowException, before any byte from idx onward is written.
            byte sid = Convert.ToByte(strtext, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = sid;
            sid = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            // The ID takes bits 1–7 and UVLO disable takes bit 0. Shifting left by one into a byte
            // drops bit 7 of the ID, so only its low 7 bits are kept.
            m_byEfuseArr[idx] = (byte)((sid << 1) + (byUvloDis & 1));

            byte bySin = m_sMotorParamCfg.m_sFocParamCfg.byStaSin;
            byte byAtanEn = m_sMotorParamCfg.m_sFocParamCfg.byAtanEn;
            byte bySpeedVSet = m_sMotorParamCfg.m_sExtendCfg.bySpeedVSet;
            m_byEfuseArr[idx + 1] = (byte)((bySin << 7) + (byAtanEn << 6) + ((bySpeedVSet & 0x03) << 4) + ((byFanDaBeiShu & 0x03) << 2) + (byptVref));
            m_byEfuseArr[idx + 2] = (byte)((byRpdAlignEn << 6) + (byIsdBrakeEn << 5) + (byRsdEn << 4) + ((byControlMode & 0x03) << 2) + (bySpdCtrlMd & 0x03));

            // A "new single" setting forces sampling mode 2 no matter what bySMPMode was
            // configured. This changes only the local copy used in byte idx+3.
            if (byNewSingle == 1)
                bySMPMode = 2;
            m_byEfuseArr[idx + 3] = (byte)((bySat7SegEn << 7) + (byStaPllEn << 6) + (byStaTsam0En << 5) + (byIdleBrakeEn << 4) + (bySeg7En << 3) + (byPllSmoEn << 2) + (bySMPMode & 0x03));

            float fLeadAngleSet = m_sMotorParamCfg.m_sFocParamCfg.fLeadAngleSet;
            // The lead-angle code is 3 bits wide and split in two. Bits 0–1 go to bits 6–7 of
            // idx+4, and bit 2 goes to bit 0 of idx+5.
            byte byLeadAngleSet = GetLeadAnglebyValue(fLeadAngleSet);
            m_byEfuseArr[idx + 4] = (byte)(((byLeadAngleSet & 0x03) << 6) + ((byFaultRecovTimes & 0x03) << 4) + (byLossPhaseEn << 3) + (byLock2 << 2) + (byLock1 << 1) + byLock0);

            byte byFgDivSet = m_sMotorParamCfg.m_sOhterCfg.byFgDiv;
            byte byFgMulSet = m_sMotorParamCfg.m_sOhterCfg.byFgMul;
            byte byPwmRevEn = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;
            byte byPwmOffDis = m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis;
            byte byQuickSta = m_sMotorParamCfg.m_sOhterCfg.byQuickSta;
            byte byStaIncTime = m_sMotorParamCfg.m_sRunCfg.byStaIncTime;
            byte byFgTimeSel = m_sMotorParamCfg.m_sExtendCfg.byFgTimeSel;
            m_byEfuseArr[idx + 5] = (byte)(((byFgDivSet & 0x03) << 6) + ((byFgMulSet & 0x03) << 4) + (byFgIdleSet << 3) + (byFgSet << 2) + (byFgRd << 1) + ((byLeadAngleSet >> 2) & 0x01));
            m_byEfuseArr[idx + 6] = (byte)((byCurveEnSpd << 7) + (byPwmRevEn << 6) + (byPwmOffDis << 5) + (byQuickSta << 4) + (byStaIncTime << 2) + (byFgTimeSel & 0x03));

            byte byForwardStaSpeed = m_sMotorParamCfg.m_sWindHandleCfg.byForwardStaSpeed;
            byte byRevBrakeSpeed = m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed;
            // The converted brake speed and static speed are each kept as 3-bit fields in byte
            // idx+7, under the 2-bit forward start speed.
            byRevBrakeSpeed = GetRevBrakeSpeed(byRevBrakeSpeed);
            byte byStaticSpeed = m_sMotorParamCfg.m_sWindHandleCfg.byStaticSpeed;
            byStaticSpeed = GetStaticSpeed(byStaticSpeed);
            m_byEfuseArr[idx + 7] = (byte)(((byForwardStaSpeed & 0x03) << 6) + ((byRevBrakeSpeed & 0x07) << 3) + (byStaticSpeed & 0x07));

            float StartCurrent = m_sMotorParamCfg.m_sStartCfg.fStartCurrent;
            // Start current as a fraction of half the ADC reference. For example, 1 A × 0.1 Ω ×
            // gain 10 / 2.5 V gives 0.4.
            float fSTART_TARGET_CURR = StartCurrent * fShuntRes * fAmpGain / (fADC_REF / 2.0f);
            uint u32TargetCurrentHiPrecision = GetQFamatVal(fSTART_TARGET_CURR, 15);
            uint u32TargetCurrentLowPrecision = GetIValue(StartCurrent);
            // Bits 9–13 of the start current give a 5-bit gain. The low nibble goes into byte
            // idx+8 and bit 4 goes into bit 0 of byte idx+9. A current with higher bits set
            // saturates to 0x1f.
            uint u32PqGain = u32TargetCurrentLowPrecision >> 9;

            if (u32PqGain > 0x1f)
            {
                u32PqGain = 0x1f;
            }
            byte pqGain = (byte)u32PqGain;

            byte byAlignDuty = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty;
            byte byAlignTime = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime;
            byte byRPD10 = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD10;
            byte byRPD11 = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD11;
            byte byRPD12 = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD12;
            byte byRPD20 = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD20;
            byte byRPD21 = m_sMotorParamCfg.m_sIpdAlignCfg.byRPD21;
            byte byPreRpdAlignMode = 0;

            // A nonzero byRpdAlignEn always wins. When it is zero, m_byPreRpdAlignSel decides. For
            // example, RpdAlignEn 0 and PreSel 2 give mode 2, which packs RPD12, RPD11 and RPD10
            // into the low nibble of idx+8.
            if (m_byPreRpdAlignSel == 0 && byRpdAlignEn == 0)
                byPreRpdAlignMode = 0;
            else if (m_byPreRpdAlignSel != 0 && byRpdAlignEn == 0)
                byPreRpdAlignMode = m_byPreRpdAlignSel;
            else
                byPreRpdAlignMode = byRpdAlignEn;
            // Whatever the mode, pqGain's low nibble fills the high nibble of idx+8. Modes other
            // than 1, 2 and 3 leave the low nibble zero.
            if (byPreRpdAlignMode == 1)
                m_byEfuseArr[idx + 8] = (byte)(((pqGain & 0x0f) << 4) + ((byAlignDuty & 0x03) << 2) + (byAlignTime & 0x03));
            else if (byPreRpdAlignMode == 2)
                m_byEfuseArr[idx + 8] = (byte)(((pqGain & 0x0f) << 4) + ((byRPD12 & 0x03) << 2) + ((byRPD11 & 0x01) << 1) + byRPD10);
            else if (byPreRpdAlignMode == 3)
                m_byEfuseArr[idx + 8] = (byte)(((pqGain & 0x0f) << 4) + ((byRPD21 & 0x07) << 1) + byRPD20);
            else
                m_byEfuseArr[idx + 8] = (byte)((pqGain & 0x0f) << 4);

            byte byFocEfreqAccx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx;
            byte byStbInc = m_sMotorParamCfg.m_sRunCfg.byStbInc;
            byte byStaInc = m_sMotorParamCfg.m_sRunCfg.byStaInc;
            // Bit 0 of byFocEfreqAccx goes to bit 7 here. Bits 1–4 fill the low nibble of idx+10,
            // and bit 4 of pqGain sits in bit 0.
            m_byEfuseArr[idx + 9] = (byte)(((byFocEfreqAccx & 0x01) << 7) + ((byStbInc & 0x07) << 4) + ((byStaInc & 0x07) << 1) + ((pqGain & 0x10) >> 4));

            float fFocEfreqMinx = m_sMotorParamCfg.m_sStartCfg.fFocEfreqMinx;
            byte byFocEfreqMinx = GetFocEFreqMinVal(fFocEfreqMinx);
            m_byEfuseArr[idx + 10] = (byte)(((byFocEfreqMinx & 0x0f) << 4) + ((byFocEfreqAccx >> 1) & 0x0f));

            ushort wFreqBase = m_sMotorParamCfg.m_sFocParamCfg.wFreqBase;
            // Only the low 4 bits of the frequency-base index are stored, in the high nibble of
            // idx+11.
            byte byFreqBaseIdx = (byte)GetFreqBaseIdx(wFreqBase);
            byte byCloSpeed = m_sMotorParamCfg.m_sStartCfg.byCloSpeed;
            byte byFocEfreqHold = m_sMotorParamCfg.m_sStartCfg.byFocEfreqHold;
            m_byEfuseArr[idx + 11] = (byte)(((byFreqBaseIdx & 0x0f) << 4) + ((byCloSpeed & 0x03) << 2) + (byFocEfreqHold & 0x03));

            byte byJiDuiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu;

            // Float arithmetic, as in CacluCurrenAndSpeedBase. For example, 1000 Hz with 4 pole
            // pairs gives 15000 rpm and with 7 gives 8571.43. Zero pole pairs gives infinity.
            float fMotorSpeedBase = 60.0f * wFreqBase / byJiDuiShu;
            m_fMotorSpeedBase = fMotorSpeedBase;

            // The lock minimum speed becomes a fraction of the speed base. Bits 9–14 of its Q15
            // value are taken and capped at 15, so it fills the low nibble of idx+12.
            float LockMinSpeed = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed / fMotorSpeedBase;
            uint u32LockMinSpeed = GetQFamatVal(LockMinSpeed, 15);
            byte LockMinSpeedH = (byte)((u32LockMinSpeed >> 9) & 0x3f);
            if (LockMinSpeedH >= 0x0f)
            {
                LockMinSpeedH = 0x0f;
            }

            // The lock maximum speed uses bits 10–14, also capped at 15, and fills the high nibble
            // of idx+12.
            float LocMaxSpeed = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed / fMotorSpeedBase;
            uint u32LocMaxSpeed = GetQFamatVal(LocMaxSpeed, 15);
            byte LocMaxSpeedH = (byte)((u32LocMaxSpeed >> 10) & 0x1f);
            if (LocMaxSpeedH >= 0x0f)
            {
                LocMaxSpeedH = 0x0f;
            }

            m_byEfuseArr[idx + 12] = (byte)((LocMaxSpeedH << 4) + LockMinSpeedH);

            float fLpNorhCurrent = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent;
            uint u32LpNorhCurrent = GetIValue(fLpNorhCurrent);
            byte lp_Norh_Current;

            // This is a 4-bit piecewise code. Values below 0x400 map to bits 7–9 (0–7), values
            // below 0x2000 map to 8 plus bits 10–12 (8–15), and anything larger maps to 15. For
            // example, 0x900 gives 8 + 2 = 10 and 0x380 gives 7.
            if (u32LpNorhCurrent >= 0x2000)
            {
                lp_Norh_Current = 0x0f;
            }
            else if (u32LpNorhCurrent >= 0x400)
            {
                lp_Norh_Current = (byte)(8 + ((u32LpNorhCurrent >> 10) & 0x07));
            }
            else
            {
                lp_Norh_Current = (byte)((u32LpNorhCurrent >> 7) & 0x07);
            }

            byte byLockEmfThd = m_sMotorParamCfg.m_sProtectCfg.byLockEmfThd;
            float fLockEmf = m_sMotorParamCfg.m_sProtectCfg.fLockEmf;
            byte u8Emf = GetLockEmfVal(fLockEmf);
            // The EMF code is split across two bytes. Its bits above the lowest two are added at
            // bit 0 here, and its two low bits fill bits 0–1 of idx+14.
            m_byEfuseArr[idx + 13] = (byte)((lp_Norh_Current << 4) + ((byLockEmfThd & 0x07) << 1) + (u8Emf >> 2));

            byte bySpdBw = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw;
            byte byEbwMode = m_sMotorParamCfg.m_sFocParamCfg.byEbwMode;
            byte byEkNum = m_sMotorParamCfg.m_sFocParamCfg.byEkNum;
            // Bandwidth, mode and count are shifted without masks into 2-bit slots at bits 6, 4
            // and 2. Each must therefore be at most 3.
            m_byEfuseArr[idx + 14] = (byte)((bySpdBw << 6) + (byEbwMode << 4) + (byEkNum << 2) + (u8Emf & 0x03));
  
            //k1
            uint targetK1 = 0;
            // Inductance and resistance feed K1–K3, dminus and for_q. If both are zero, the
            // denominators of K1–K3 are zero.
            float motorLs = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan;
            float motorRs = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu;
            float motorTs = 4e-05f;
            // The fixed step motorTs is shared by K1, K2, K3 and the ATO Ki. Changing it
            // changes all four gains.
            float fKTemp = motorLs / (motorLs + motorRs * motorTs);
            // K1 is at least 16 and at most 0x7FFF. Only bits 8 and up are kept after the shift,
            // giving up to 7 bits: the low 3 go to idx+15 bits 5–7 and the next 4 go to idx+16
            // bits 0–3.
            targetK1 = GetQFamatVal(fKTemp, 15);
            if (targetK1 < 16)
            {
                targetK1 = 16;
            }
            else if (targetK1 > 0x7FFF)
            {
                System.Windows.MessageBox.Show(targetK1.ToString() + "k1 is over than the max value 32767");
                return false;
            }
            targetK1 = (byte)(targetK1 >> 8);
            //k2
            uint targetK2 = 0;
            // K2 uses a Q13 scale and is shifted right by 6 before the byte cast. Its low 4 bits
            // go to the high nibble of idx+16 and its upper bits go to idx+17 bits 0–4.
            float fKTemp2 = motorTs / (motorLs + motorRs * motorTs) * (pt_vs_max / p_rtoi_gain);
            targetK2 = GetQFamatVal(fKTemp2, 13);
            if (targetK2 < 16)
            {
                targetK2 = 16;
            }
            else if (targetK2 > 0x7FFF)
            {
                System.Windows.MessageBox.Show(targetK2.ToString() + "k2 is over than the max value 32767");
                return false;
            }
            targetK2 = (byte)(targetK2 >> 6);

            //k3
            uint targetK3 = 0;
            float fFanDianDongShi = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi;
            // Back-EMF at the speed base. For example, 15000 rpm × 2 / 1000 gives 30. This value
            // replaces the voltage scale used in K2.
            float BackEmfV = (float)((fMotorSpeedBase * fFanDianDongShi) / 1000.0);
            float fKTemp3 = motorTs / (motorLs + motorRs * motorTs) * (BackEmfV / p_rtoi_gain);
            targetK3 = GetQFamatVal(fKTemp3, 15);
            if (targetK3 < 16)
            {
                targetK3 = 16;
            }
            else if (targetK3 > 0x7FFF)
            {
                System.Windows.MessageBox.Show(targetK3.ToString() + "k3 is over than the max value 32767");
                return false;
            }
            // After the shift and byte cast, K3's low 3 bits go to idx+17 bits 5–7 and bits 3–7 go
            // to idx+18 bits 0–5.
            targetK3 = (byte)(targetK3 >> 6);
            // k1 k2 k3
            byte bySampleTime = m_sMotorParamCfg.m_sFocParamCfg.bySampleTime;
            byte wPwmHys = 0;
            // Clock speed control uses its own on/off hysteresis setting. Either value is added
            // unmasked at bit 4, so it must be 0 or 1.
            if (bySpdCtrlMd == SpdCtrlM_CLOCK)
                wPwmHys = m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhysClk;
            else
                wPwmHys = m_sMotorParamCfg.m_sRunCfg.byPwmOnoffhys;
           
            m_byEfuseArr[idx + 15] = (byte)(((targetK1 & 0x07) << 5) + (wPwmHys << 4) + ((bySampleTime & 0x07) << 1) + byTSMin);
            m_byEfuseArr[idx + 16] = (byte)(((targetK2 & 0x0f) << 4) + ((targetK1 >> 3) & 0x0f));
            m_byEfuseArr[idx + 17] = (byte)(((targetK3 & 0x07) << 5) + ((targetK2 >> 4) & 0x1f));
           
            float fDqKp = m_sMotorParamCfg.m_sRunCfg.fDqKp;
            uint u32DqKp = GetQFamatVal(fDqKp, 12);
            byte u8DqKp = 0;
            // The Q12 current Kp becomes a 5-bit code. Values up to 0x40 give 0, values below
            // 0x400 give bits 6–9, exactly 0x400 gives 16, values below 0x4000 give 16 plus bits
            // 10–13, and larger values give 31. For example, 0x100 gives 4 and 0x800 gives 18.
            if (u32DqKp <= 0x0040)
            {
                u8DqKp = 0;
            }
            else if (u32DqKp < 0x0400)
            {
                u8DqKp = (byte)((u32DqKp >> 6) & 0x0f);
            }
            else if (u32DqKp == 0x0400)
            {
                u8DqKp = 16;
            }
            else if (u32DqKp < 0x4000)
            {
                u8DqKp = (byte)(16 + ((u32DqKp >> 10) & 0x0f));
            }
            else
            {
                u8DqKp = 31;
            }

            float fDqKi = m_sMotorParamCfg.m_sRunCfg.fDqKi;
            uint u32DqKi = GetQFamatVal(fDqKi, 15);
            byte u8DqKi = 0;
            // The Q15 current Ki becomes a 5-bit code in ranges that step by 8. For example, 0x30
            // falls in the 0x10–0x7F range and gives 8 + (0x30 >> 4 & 7) = 11. Values of 0x2000
            // and up give 31.
            if (u32DqKi <= 0x01)
            {
                u8DqKi = 0;
            }
            else if (u32DqKi < 0x10)
            {
                u8DqKi = (byte)((u32DqKi >> 1) & 0x07);
            }
            else if (u32DqKi < 0x80)
            {
                u8DqKi = (byte)(8 + ((u32DqKi >> 4) & 0x07));
            }
            else if (u32DqKi < 0x400)
            {
                u8DqKi = (byte)(16 + ((u32DqKi >> 7) & 0x07));
            }
            else if (u32DqKi < 0x2000)
            {
                u8DqKi = (byte)(24 + ((u32DqKi >> 10) & 0x07));
            }
            else
            {
                u8DqKi = 31;
            }

            // Kp's 5-bit code is split: bits 0–1 go to idx+18 bits 6–7 and bits 2–4 go to idx+19
            // bits 0–2. Ki's 5-bit code fills idx+19 bits 3–7.
            m_byEfuseArr[idx + 18] = (byte)(((u8DqKp & 0x3) << 6) + ((targetK3 >> 3) & 0x3F));
            m_byEfuseArr[idx + 19] = (byte)(((u8DqKi & 0x1F) << 3) + ((u8DqKp >> 2) & 0x07));

            float fWKp = m_sMotorParamCfg.m_sRunCfg.fWKp;
            uint u32WKp = GetQFamatVal(fWKp, 12); 
            byte u8WKp = 0;
            float fWKi = m_sMotorParamCfg.m_sRunCfg.fWKi;
            uint u32WKi = GetQFamatVal(fWKi, 15);
            byte u8WKi = 0;

            // The speed loop gains use the same piecewise codes as the current loop gains above.
            // Any change to one mapping needs the same change in the other for consistent
            // behaviour.
            if (u32WKp <= 0x0040)
            {
                u8WKp = 0;
            }
            else if (u32WKp < 0x0400)
            {
                u8WKp = (byte)((u32WKp >> 6) & 0x0f);
            }
            else if (u32WKp == 0x0400)
            {
                u8WKp = 16;
            }
            else if (u32WKp < 0x4000)
            {
                u8WKp = (byte)(16 + ((u32WKp >> 10) & 0x0f));
            }
            else
            {
                u8WKp = 31;
            }

            if (u32WKi <= 0x01)
            {
                u8WKi = 0;
            }
            else if (u32WKi < 0x10)
            {
                u8WKi = (byte)((u32WKi >> 1) & 0x07);
            }
            else if (u32WKi < 0x80)
            {
                u8WKi = (byte)(8 + ((u32WKi >> 4) & 0x07));
            }
            else if (u32WKi < 0x400)
            {
                u8WKi = (byte)(16 + ((u32WKi >> 7) & 0x07));
            }
            else if (u32WKi < 0x2000)
            {
                u8WKi = (byte)(24 + ((u32WKi >> 10) & 0x07));
            }
            else
            {
                u8WKi = 31;
            }

            // The speed Ki code is split: its low 3 bits are here and bits 3–4 go to idx+21 bits
            // 0–1. The speed Kp code takes the low 5 bits.
            m_byEfuseArr[idx + 20] = (byte)(((u8WKi & 0x7) << 5) + (u8WKp & 0x1f));
            
            byte byWoutMax = m_sMotorParamCfg.m_sRunCfg.byWoutMax;
            m_byEfuseArr[idx + 21] = (byte)(((byWoutMax & 0x3f) << 2) + ((u8WKi >> 3) & 0x3));

            ushort wLimitSpeed = m_sMotorParamCfg.m_sExtendCfg.wLimitSpeed;
            // The limit is kept below the speed base so the 8-bit fraction cannot reach 256. For
            // example, base 15000 and limit 7500 give 128, and a limit of 15000 becomes 14999,
            // which gives 255.
            if (wLimitSpeed >= ((ushort)fMotorSpeedBase))
            {
                wLimitSpeed = (ushort)(fMotorSpeedBase - 1.0f);
            }
            byte u8LimitSpeed = (byte)(256.0f * (wLimitSpeed / fMotorSpeedBase));
            m_byEfuseArr[idx + 22] = u8LimitSpeed;

            float fAtoBw = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw;
            // The ATO bandwidth is scaled by the frequency base. For example, 10 with a base of
            // 1000 gives 437.
            uint u32AtoBw = (uint)(43751.073828125 * fAtoBw / (wFreqBase));
            byte u8AtoBw = 0;
            // This is an 8-bit float-like code: the top 2 bits select a shift of 0, 3, 6 or 9 and
            // the low 6 bits hold the mantissa. For example, 437 gives 0x40 + (437 >> 3) = 0x76.
            // Zero becomes 1, and 0x8000 or more becomes 0xFF.
            if (u32AtoBw < 1)
            {
                u8AtoBw = 1;
            }
            else if (u32AtoBw < 0x40)
            {
                u8AtoBw = (byte)(u32AtoBw & 0x3F);
            }
            else if (u32AtoBw < 0x200)
            {
                u8AtoBw = (byte)(0x40 + ((u32AtoBw >> 3) & 0x3F));
            }
            else if (u32AtoBw < 0x1000)
            {
                u8AtoBw = (byte)(0x80 + ((u32AtoBw >> 6) & 0x3F));
            }
            else if (u32AtoBw < 0x8000)
            {
                u8AtoBw = (byte)(0xC0 + ((u32AtoBw >> 9) & 0x3F));
            }
            else
            {
                u8AtoBw = 0xff;
            }

            // The ATO Ki is 2π·bw²·Ts over the frequency base, and it is encoded with the same
            // 8-bit code as the bandwidth.
            float fAtoKi = cst_2PI * fAtoBw * fAtoBw * motorTs / (wFreqBase);
            uint u32AtoKi = GetQFamatVal(fAtoKi, 15);
            byte u8AtoKi = 0;
            if (u32AtoKi < 1)
            {
                u8AtoKi = 1;
            }
            else if (u32AtoKi < 0x40)
            {
                u8AtoKi = (byte)(u32AtoKi & 0x3F);
            }
            else if (u32AtoKi < 0x200)
            {
                u8AtoKi = (byte)(0x40 + ((u32AtoKi >> 3) & 0x3F));
            }
            else if (u32AtoKi < 0x1000)
            {
                u8AtoKi = (byte)(0x80 + ((u32AtoKi >> 6) & 0x3F));
            }
            else if (u32AtoKi < 0x8000)
            {
                u8AtoKi = (byte)(0xC0 + ((u32AtoKi >> 9) & 0x3F));
            }
            else
            {
                u8AtoKi = 0xff;
            }
            m_byEfuseArr[idx + 23] = u8AtoBw;
            m_byEfuseArr[idx + 24] = u8AtoKi;

            ushort wEbw = m_sMotorParamCfg.m_sFocParamCfg.wEbw;
            // dminus and for_q are Q11 values scaled by the current-to-voltage ratio p_rtoi_gain /
            // pt_vs_max. for_q is (2π·Ebw)²·Ls·Ts times that ratio. Both use the same 8-bit code
            // as the ATO values.
            float dminus = (float)((10.68141450881958 * wEbw * motorLs - motorRs) * p_rtoi_gain / pt_vs_max);
            uint udminus = GetQFamatVal(dminus, 11);
            float for_q = cst_2PI * wEbw * cst_2PI * wEbw * motorLs * motorTs * p_rtoi_gain / pt_vs_max;
            uint uforq = GetQFamatVal(for_q, 11);
            byte ubDminus = 0;
            byte ubFor_q = 0;
            // A negative dminus, for example when resistance dominates, depends on how
            // GetQFamatVal converts it. Zero and small results are raised to 1 here.
            if (udminus < 1)
            {
                ubDminus = 1;
            }
            else if (udminus < 0x40)
            {
                ubDminus = (byte)(udminus & 0x3F);
            }
            else if (udminus < 0x200)
            {
                ubDminus = (byte)(0x40 + ((udminus >> 3) & 0x3F));
            }
            else if (udminus < 0x1000)
            {
                ubDminus = (byte)(0x80 + ((udminus >> 6) & 0x3F));
            }
            else if (udminus < 0x8000)
            {
                ubDminus = (byte)(0xC0 + ((udminus >> 9) & 0x3F));
            }
            else
            {
                ubDminus = 0xff;
            }
            if (uforq < 1)
            {
                ubFor_q = 1;
            }
            else if (uforq < 0x40)
            {
                ubFor_q = (byte)(uforq & 0x3F);
            }
            else if (uforq < 0x200)
            {
                ubFor_q = (byte)(0x40 + ((uforq >> 3) & 0x3F));
            }
            else if (uforq < 0x1000)
            {
                ubFor_q = (byte)(0x80 + ((uforq >> 6) & 0x3F));
            }
            else if (uforq < 0x8000)
            {
                ubFor_q = (byte)(0xC0 + ((uforq >> 9) & 0x3F));
            }
            else
            {
                ubFor_q = 0xff;
            }

            m_byEfuseArr[idx + 25] = ubDminus;
            m_byEfuseArr[idx + 26] = ubFor_q;

            byte byX_ON = m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON;
            byte byXON0 = m_sMotorParamCfg.m_sTargetSpdCurve.byXON0;
            ushort wMinSpeed = m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed;
            ushort wMaxSpeed = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed;
            float fMinCurrent = m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent;
            uint u32MinCurrent = GetIValue(fMinCurrent);
            float fMaxCurrent = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent;
            uint u32MaxCurrent = GetIValue(fMaxCurrent);
            byte byYMaxSel = m_sMotorParamCfg.m_sTargetSpdCurve.byYMaxSel;
            byte byPwmX98En = m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En;
            byte byY_ON = m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON;
            byte byY_25 = m_sMotorParamCfg.m_sTargetSpdCurve.byY_25;
            byte byY_50 = m_sMotorParamCfg.m_sTargetSpdCurve.byY_50;
            byte byY_75 = m_sMotorParamCfg.m_sTargetSpdCurve.byY_75;

            // The low 2 bits of X_ON sit in bits 6–7 here. Its bits 2–5 go to idx+28 bits 0–3 in
            // modes 0 and 1, and in mode 2 without clock control.
            m_byEfuseArr[idx + 27] = (byte)(((byX_ON & 0x03) << 6) + ((byYMaxSel & 0x07) << 3) + (byPwmX98En << 2) + (byRvsAlignEn << 1) + byRvsCutSel);
            ushort u16MaxSpeedData = 0;
            ushort u16MinSpeedData = 0;
            // Control modes other than 0, 1 and 2 leave bytes idx+28 to idx+31 with whatever they
            // held before.
            if (byControlMode == 0)
            {
                // The 7-bit Y points form one continuous bit stream across four bytes: Y_ON from
                // idx+28 bit 4, Y_25 from idx+29 bit 3, Y_50 from idx+30 bit 2, and Y_75 in idx+31
                // bits 1–7.
                m_byEfuseArr[idx + 28] = (byte)(((byY_ON & 0x0f) << 4) + ((byX_ON >> 2) & 0x0f));
                m_byEfuseArr[idx + 29] = (byte)(((byY_25 & 0x1f) << 3) + ((byY_ON >> 4) & 0x07));
                m_byEfuseArr[idx + 30] = (byte)(((byY_50 & 0x3f) << 2) + ((byY_25 >> 5) & 0x03));
                m_byEfuseArr[idx + 31] = (byte)(((byY_75 & 0x7f) << 1) + ((byY_50 >> 6) & 0x01));
            }
            else if (byControlMode == 2)//external analog in with voltage
            {
                // Speeds become 12-bit fractions of the speed base. For example, base 15000 with
                // maximum 7500 gives 2047 and minimum 1500 gives 409. The minimum is capped at 11
                // bits (2047).
                u16MaxSpeedData = (ushort)(4095.0f * (wMaxSpeed / fMotorSpeedBase));
                if (u16MaxSpeedData > 4095)
                {
                    u16MaxSpeedData = 4095;
                }
                u16MinSpeedData = (ushort)(4095.0f * (wMinSpeed / fMotorSpeedBase));
                if (u16MinSpeedData > 2047)
                {
                    u16MinSpeedData = 2047;
                }
                byte byStartClk = m_sMotorParamCfg.m_sOhterCfg.byStartClk;
                byte byPWM4096X98Data = 10;
                if (bySpdCtrlMd == SpdCtrlM_CLOCK)
                {
                    // With clock speed control, byte idx+28 holds the start clock in bits 6–7 and
                    // the fixed value 10 in bits 0–5, in place of the X_ON0 and X_ON bits.
                    m_byEfuseArr[idx + 28] = (byte)((byStartClk << 6) + (byPWM4096X98Data & 0x3f));
                }
                else
                {
                    m_byEfuseArr[idx + 28] = (byte)(((byXON0 & 0x0f) << 4) + ((byX_ON >> 2) & 0x0f));
                }
                // The byte cast keeps minimum bits 0–6 in bits 1–7 here. Minimum bits 7–10 go to
                // the low nibble of idx+30, maximum bits 0–3 to its high nibble, and maximum bits
                // 4–11 to idx+31.
                m_byEfuseArr[idx + 29] = (byte)((u16MinSpeedData << 1) + ((byXON0 >> 4) & 0x01));
                m_byEfuseArr[idx + 30] = (byte)((u16MaxSpeedData << 4) + ((u16MinSpeedData >> 7) & 0x0F));
                m_byEfuseArr[idx + 31] = (byte)((u16MaxSpeedData >> 4) & 0xff);
            }
            else if (byControlMode == 1)//external analog in with current
            {
                // In current mode, the curve limits are the current values as fractions of 32767,
                // scaled to 12 bits. The byte layout is the same as in voltage mode.
                u16MaxSpeedData = (ushort)(4095.0f * (float)(u32MaxCurrent / 32767.0));
                if (u16MaxSpeedData > 4095)
                {
                    u16MaxSpeedData = 4095;
                }
                u16MinSpeedData = (ushort)(4095.0f * (float)(u32MinCurrent / 32767.0));
                if (u16MinSpeedData > 2047)
                {
                    u16MinSpeedData = 2047;
                }
                m_byEfuseArr[idx + 28] = (byte)(((byXON0 & 0x0f) << 4) + ((byX_ON >> 2) & 0x0f));
                m_byEfuseArr[idx + 29] = (byte)((u16MinSpeedData << 1) + ((byXON0 >> 4) & 0x01));
                m_byEfuseArr[idx + 30] = (byte)((u16MaxSpeedData << 4) + ((u16MinSpeedData >> 7) & 0x0F));
                m_byEfuseArr[idx + 31] = (byte)((u16MaxSpeedData >> 4) & 0xff);
            }
         
            byte bySpiDebug = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug;
            byte byMotorDir = m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir;
            byte byPwmEn = m_sMotorParamCfg.m_sUserStatusInfoCfg.byPwmEn;
            // CPEX is always written as 1. Bit 3 of this byte stays 0.
            byte byCpex = 1;
            m_byEfuseArr[idx + 32] = (byte)(((byPwmEn & 0x01) << 4) + ((bySpiDebug & 0x01) << 2) + ((byMotorDir & 0x01) << 1) + (byCpex & 0x01));
            byte byFDS0 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0;
            byte byFDS1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1;
            byte byFsex = (byte)(((byFDS1 & 0x03) << 4) + (byFDS0 & 0x03));
            m_byEfuseArr[idx + 33] = byFsex;

            byte bySpdCtrl = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl;
            // FDTY = Ratio x 4096/100
            float yDuty = 40.96f; 
            // The duty percent is converted to 12 bits and then left-aligned in 16 bits. For
            // example, 50% gives 2048, then 0x8000, stored as 0x80 and 0x00. 100% gives 4096,
            // which does not fit in 12 bits, so it is capped at 4095 (0xFFF0).
            ushort u16Duty = (ushort)(yDuty * bySpdCtrl) ;
            if (u16Duty > 4095)
            {
                u16Duty = 4095;
            }
            u16Duty <<= 4;
            m_byEfuseArr[idx + 34] = (byte)(u16Duty >> 8);
            m_byEfuseArr[idx + 35] = (byte)(u16Duty & 0xff);

            // Byte idx+36 (array index 39) is the last one written.
            m_byEfuseArr[idx + 36] = byDigTst;
            return true;
        }

        /// <summary>
        /// Loops forever. Each pass runs up to wTotalSetCnt on/off cycles and stops early when a
        /// test is finished or canceled. After a finished run, each pass breaks at the first check
        /// and only sleeps, until m_bFinishedTest is cleared.
        /// </summary>
        public void DispatcherThread()
        {
            while (true)
            {
                byte timerFlag = 0;
                byte timerOffFlag = 0;
                int i = 0;

                // The total is read again each pass, so a changed count applies to the next pass.
                // A count of 0 makes i equal 0, which marks the test finished immediately.
                ushort gExecuteCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;

                for (i = 0; i < (gExecuteCnt); i++)
                {
                    if ((!m_bFinishedTest) && (!m_bCanceled))
                    {
                        OutputDebugString("begin onoff..\r\n");
                        // The on phase starts OnTimer once and then spins until m_bStartFlag
                        // becomes false, which timer_OnTick does. It also writes the executed
                        // count on every spin.
                        while (true)
                        {
                            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = (ushort)(i + 1);
                            if (timerFlag == 0)
                            {
                                timerFlag = 1;
                                OnTimer.Start();
                                timerOffFlag = 0;
                            }
                            if (m_bStartFlag == false)
                            {
                                OnTimer.Stop();
                                break;
                            }
                        }

                        // A cancel or finish that happens during the on phase skips the off phase
                        // and the count update for this cycle.
                        if (m_bFinishedTest || m_bCanceled)
                        {
                            break;
                        }

                        // The off phase starts OffTimer once and spins until m_bStopFlag becomes
                        // false. Resetting timerFlag lets the next cycle's on phase start OnTimer
                        // again.
                        while (true)
                        {
                            if (timerOffFlag == 0)
                            {
                                timerOffFlag = 1;
                                OffTimer.Start();
                                timerFlag = 0;
                            }
                            if (m_bStopFlag == false)
                            {
                                OffTimer.Stop();
                                break;
                            }
                        }

                        // The counter display runs on the UI thread through its dispatcher,
                        // because this method runs on a worker thread.
                        textBox_DoneCnt.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateCnt));
                        Thread.Sleep(100);
                    }
                    else
                    {
                        break;
                    }

                }

                // i equals the total only when the for loop ran to completion. A break leaves i
                // smaller, so the test is not marked finished.
                if (gExecuteCnt == (ushort)(i))
                {
                    m_bFinishedTest = true;
                    OutputDebugString("finished\r\n");
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// This runs on the UI thread after each cycle. When the run is complete, it restores the
        /// on/off controls, disables the debug button and sends the stop duty before showing the
        /// count.
        /// </summary>
        private void UpdateCnt()
        {
            ushort wExecutedCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
            if ((wExecutedCnt == m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt) || (m_bFinishedTest))
            {
                bool op = true;
                HandleOnoffDisplay(op);
                btnDebug.IsEnabled = !op;
                byte bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = bySpdCtrl;
                int i = ExecuteDebugOperation();
            }

            textBox_DoneCnt.Text = wExecutedCnt.ToString();
        }
        /// <summary>
        /// Writes the stop duty into the live speed control value and sends it unless the test is
        /// canceled. Setting m_bStartFlag to false ends DispatcherThread's on-phase loop, and
        /// m_bStopFlag is set to true so the off-phase loop keeps waiting until it is cleared.
        /// </summary>
        private void timer_OnTick(object sender, EventArgs e)
        {
            byte bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = bySpdCtrl;
            if (m_bCanceled == false)
                ExecuteDebugOperation();

            m_bStartFlag = false;
            m_bStopFlag = true;
            OutputDebugString("start");
        }
    }
}
