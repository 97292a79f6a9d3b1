/*
 * Holds the motor parameter set as thirteen struct-typed public fields, one per settings group. A
 * new instance has every number at zero. XmlSerializer, called from FileScriptParser, writes each
 * group as an element named after its field, with one child element per public field of the
 * struct. The shape of this type is therefore the .pfd file format.
 */
using System;

namespace IxbeZo
{
    /// <summary>
    /// 电机参数集: every page reads and writes these groups, and FileScriptParser saves them to
    /// the .pfd file. The groups are struct fields, so m_sMotorParamCfg.group.field can be
    /// assigned in place.
    /// </summary>
    public class ParamStructureDef
    {
        // 电机硬件参数
        public struct S_MotorParamHwCfg
        {
            /// <summary>
            /// Byte fields hold 0 to 255 and are written as decimal text. A file with a value
            /// outside that range makes the deserializer throw, and the whole open fails with no
            /// values copied.
            /// </summary>
            public byte byJiDuiShu, byFanDaBeiShu;
            public float fDianZu, fDianGan, fFanDianDongShi, fCaiYangDDianZu;
        }

        // FOC参数
        public struct S_FocParamCfg
        {
            public byte bySMPMode, byStaTsam0En, byPllSmoEn, byStaPllEn, bySeg7En, bySta7SegEn, byAtanEn, byStaSin;
            public byte bySampleTime, bySpdBw, byEbwMode, byEkNum;
            /// <summary>
            /// ushort fields hold 0 to 65535 under the same rule. A negative or larger number in
            /// the file fails the open.
            /// </summary>
            public ushort wFreqBase, wEbw;
            public float fLeadAngleSet, fAtoBw;
        }

        // IPD/预定位参数
        public struct S_IpdAlignCfg
        {
            public byte byRpdAlignEn, byAlignDuty, byAlignTime, byRPD10, byRPD11, byRPD12, byRPD20, byRPD21;
        }

        // 启动参数
        public struct S_StartCfg
        {
            public byte byControlMode, byFocEfreqAccx, byFocEfreqHold, byCloSpeed;
            public float fStartCurrent, fFocEfreqMinx;
        }

        // 运行参数
        public struct S_RunCfg
        {
            public byte byStaIncTime, byStbInc, byStaInc, byWoutMax, byPwmOnoffhys, byPwmOnoffhysClk;
            public float fDqKp, fDqKi, fWKp, fWKi;
        }

        // 顺逆风处理参数
        public struct S_WindHandleCfg
        {
            public byte byRsdEn, byStaticSpeed, byRevBrakeSpeed, byForwardStaSpeed;
        }

        // 保护参数
        public struct S_ProtectCfg
        {
            public byte byFaultRecovTimes, byLock0, byLock1, byLock2, byLossPhaseEn, byLockEmfThd;
            public ushort wLockMinSpeed, wLocMaxSpeed;
            public float fLockEmf, fLpNorhCurrent;
        }

        // 其他参数
        public struct S_OtherCfg
        {
            public byte bySpdCtrlMd, byPwmOffDis, byPwmRevEn, byQuickSta, byCurveEnSpd, byStartClk;
            public byte byFgDiv, byFgMul, byFgIdleSet, byFgSet, byFgRd;
        }

        // 扩展参数
        public struct S_ExtendCfg
        {
            public byte bySpeedVSet, byVRefSel, byFgTimeSel;
            public ushort wLimitSpeed;
        }

        // 目标速度曲线
        public struct S_TargetSpdCurve
        {
            public byte byPreCtrlMode, byYMaxSel, byPwmX98En, byXON0, byX_ON, byY_ON, byY_25, byY_50, byY_75;
            public ushort wMinSpeed, wMaxSpeed;
            public float fMinCurrent, fMaxCurrent;
        }

        // 用户状态信息
        public struct S_UserStatusInfoCfg
        {
            public byte bySlaveId, UID1, bySpdCtrl, bySpiDebug, byMotorDir, byPwmEn, byFDS0, byFDS1;
        }

        // 开关机测试参数
        public struct S_OnOffTestCfg
        {
            public byte byOnOffTestEn, byStartDuty, byStartDuration, byStopDuty, byStopDuration;
            public ushort wTotalSetCnt, wExecutedCnt, wPassCnt, wFailCnt;
            /// <summary>
            /// The on/off test's counters and target values are stored in the same .pfd file as the
            /// motor settings, so saving a configuration also saves the test's progress counts.
            /// </summary>
            public double dTgtSpeed, dMinDetectTime, dMaxDetectTime;
        }

        // 开关机测试的一条记录
        public struct S_OnOffTestRecordCfg
        {
            public byte byPassStatus;
            public double dCurSpeed, dTimeInterval;
            public DateTime dtBeginTime, dtEndTime;
            /// <summary>
            /// A string inside a value type: copying the struct copies the reference, not the text,
            /// and a default struct has it null.
            /// </summary>
            public string strStatus;
        }

        // 特殊寄存器参数
        public struct S_SpecialRegCfg
        {
            public byte byOcpSel, bySlpDis, byOvpSel, byTsdSel, byDzSet, byDpmDis, byOvpDis, byOcpDis, byTsdDis;
            public byte byBootMod, byUvloDis, byIsdBrakeEn, byIdleBrakeEn, byTSMin, byRvsAlignEn, byRvsCutSel, byNewSingle, byDigTst;
        }

        /// <summary>
        /// Each element name in the file is the field name. Renaming any of these fields,
        /// m_sOhterCfg and m_eSpecialRegCfg included, makes older .pfd files skip the old element
        /// and load that group as all zeros, with no error.
        /// </summary>
        public S_MotorParamHwCfg m_sMotorParamHwCfg;
        public S_FocParamCfg m_sFocParamCfg;
        public S_IpdAlignCfg m_sIpdAlignCfg;
        public S_StartCfg m_sStartCfg;
        public S_RunCfg m_sRunCfg;
        public S_WindHandleCfg m_sWindHandleCfg;
        public S_ProtectCfg m_sProtectCfg;
        public S_OtherCfg m_sOhterCfg;
        public S_ExtendCfg m_sExtendCfg;
        public S_TargetSpdCurve m_sTargetSpdCurve;
        public S_UserStatusInfoCfg m_sUserStatusInfoCfg;
        public S_OnOffTestCfg m_sOnOffTestCfg;
        public S_SpecialRegCfg m_eSpecialRegCfg;
    }
}
