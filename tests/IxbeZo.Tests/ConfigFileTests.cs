/*
 * Round-trips FileScriptParser through real files in a temporary directory. One test saves values
 * spread over many groups and checks that a fresh parser reads each one back, along with the log
 * flag. The other checks that opening a missing or malformed file returns nonzero and leaves the
 * held set untouched. xUnit makes a new class instance for each test, so the constructor and
 * Dispose give every test its own empty directory and remove it afterwards.
 */
using System;
using System.IO;
using IxbeZo;
using Xunit;

namespace IxbeZo.Tests
{
    public class ConfigFileTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format, 32 hex digits with no dashes, keeps parallel or leftover runs from
        /// sharing a directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ixbezo-config-" + Guid.NewGuid().ToString("N"));

        public ConfigFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the .pfd files the test wrote.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SavedConfigOpensWithEveryValueSet()
        {
            string file = Path.Combine(dir, "User.pfd");
            FileScriptParser saved = new FileScriptParser();
            // p refers to the same ParamStructureDef object, so each assignment below changes
            // saved's set in place.
            ParamStructureDef p = saved.m_sMotorParamCfg;
            p.m_sMotorParamHwCfg.byJiDuiShu = 4;
            // A small fraction checks that the float's text form survives the round trip.
            // Assert.Equal on floats compares for exact equality.
            p.m_sMotorParamHwCfg.fDianGan = 0.0001234f;
            p.m_sFocParamCfg.wFreqBase = 1200;
            p.m_sStartCfg.byControlMode = 2;
            p.m_sRunCfg.fWKi = 0.35f;
            p.m_sProtectCfg.wLocMaxSpeed = 5000;
            p.m_sOhterCfg.byCurveEnSpd = 1;
            p.m_sTargetSpdCurve.fMaxCurrent = 1.5f;
            p.m_sUserStatusInfoCfg.bySlaveId = 0x2A;
            p.m_sOnOffTestCfg.wTotalSetCnt = 300;
            p.m_sOnOffTestCfg.dTgtSpeed = 1234.5;
            p.m_eSpecialRegCfg.byOcpSel = 3;
            p.m_eSpecialRegCfg.byDigTst = 15;
            saved.m_byLogEn = 1;

            Assert.Equal(0, saved.SaveConfig(file));

            // A separate parser, so any value it holds can only have come from the file.
            FileScriptParser opened = new FileScriptParser();
            Assert.Equal(0, opened.OpenConfig(file));
            ParamStructureDef q = opened.m_sMotorParamCfg;
            Assert.Equal(1, opened.m_byLogEn);
            Assert.Equal(4, q.m_sMotorParamHwCfg.byJiDuiShu);
            Assert.Equal(0.0001234f, q.m_sMotorParamHwCfg.fDianGan);
            Assert.Equal(1200, q.m_sFocParamCfg.wFreqBase);
            Assert.Equal(2, q.m_sStartCfg.byControlMode);
            Assert.Equal(0.35f, q.m_sRunCfg.fWKi);
            Assert.Equal(5000, q.m_sProtectCfg.wLocMaxSpeed);
            Assert.Equal(1, q.m_sOhterCfg.byCurveEnSpd);
            Assert.Equal(1.5f, q.m_sTargetSpdCurve.fMaxCurrent);
            Assert.Equal(0x2A, q.m_sUserStatusInfoCfg.bySlaveId);
            Assert.Equal(300, q.m_sOnOffTestCfg.wTotalSetCnt);
            Assert.Equal(1234.5, q.m_sOnOffTestCfg.dTgtSpeed);
            Assert.Equal(3, q.m_eSpecialRegCfg.byOcpSel);
            Assert.Equal(15, q.m_eSpecialRegCfg.byDigTst);
        }

        [Fact]
        public void OpeningAMissingOrGarbledFileFailsAndKeepsTheSet()
        {
            string garbled = Path.Combine(dir, "garbled.pfd");
            // The XML is cut off mid-tag, so Deserialize throws and OpenConfig returns 1 from its
            // catch.
            File.WriteAllText(garbled, "<FileScriptParser><m_byLogEn>1</m_byLo");
            FileScriptParser parser = new FileScriptParser();
            parser.m_sMotorParamCfg.m_sStartCfg.byControlMode = 1;
            // Keeping the reference lets Assert.Same prove that OpenConfig never replaced the set.
            ParamStructureDef held = parser.m_sMotorParamCfg;

            Assert.NotEqual(0, parser.OpenConfig(Path.Combine(dir, "missing.pfd")));
            Assert.NotEqual(0, parser.OpenConfig(garbled));
            Assert.Same(held, parser.m_sMotorParamCfg);
            Assert.Equal(1, parser.m_sMotorParamCfg.m_sStartCfg.byControlMode);
            // The log flag stays 0 even though the cut-off text starts with a 1 for it. Nothing is
            // copied until the whole file deserializes.
            Assert.Equal(0, parser.m_byLogEn);
        }
    }
}
