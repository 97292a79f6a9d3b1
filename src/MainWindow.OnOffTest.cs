/*
 * Runs a repeated on/off motor test from two timers and writes a one-row summary to Excel.
 * OnOffTimer_Tick alternates phases using m_bStartFlag. The on phase writes byStartDuty into
 * bySpdCtrl, records dtBeginOnTestTime and starts readTimer. The off phase writes byStopDuty,
 * counts the cycle and derives the fail count. Each tick ends with ExecuteDebugOperation.
 * readTimer_Tick samples speed during the on phase and appends PASS or FAIL records to
 * m_OnOffTestTotalList, keeping the latest in m_OnOffTestRecordS for the off phase.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;

namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
      #region OffOn测试处理程序 

        /// <summary>
        /// OnOff测试准备停止过程程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_OffTick(object sender, EventArgs e)
        {
            // Drives the motor back to the start duty, and sends it with ExecuteDebugOperation
            // unless the test was cancelled or the executed count exactly equals the set total.
            int nResult = 0;

            byte byTmpDuty = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTmpDuty;

            bool bFinished = m_bCanceled || (m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt == m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt);
            if (!bFinished)
            {
                nResult = ExecuteDebugOperation();
            }

            // With m_bStartFlag set, OnOffTimer_Tick's next tick takes the off-phase branch. With
            // m_bStopFlag cleared, that tick will not end the test for a stop request.
            m_bStartFlag = true;
            m_bStopFlag = false;

            OutputDebugString("stop");
            OutputDebugString(textBox_DoneCnt.Text);
        }


        /// <summary>
        ///  定时器监视程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOffTimer_Tick(object sender, EventArgs e)
        {
            int nResult;
            int nPhase = 0;
            DateTime dtLastTime;
            TimeSpan tzSpan;

            try
            {
                 // The test ends when the executed count reaches the total, or on stop or cancel.
                 // The timer is stopped before the modal message box is shown, so no further phase
                 // runs while it is open.
                 bool bTestFinished = (m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt >= m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt) || m_bStopFlag || m_bCanceled;
                 if (bTestFinished)
                 {
                     OutputDebugString("OnOff test stop------");
                
                     dtFinalTime = DateTime.Now;
                     btn_OnOffTest.Content = "Test";

                     HandleOnoffDisplay(true);
                      
                     OnOffTimer.Stop();

                     if (m_bCanceled)
                         MessageBox.Show("On off test stopped!", "Stop", MessageBoxButton.OK, MessageBoxImage.Information);
                     else
                         MessageBox.Show("On off test finished!", "Finish", MessageBoxButton.OK, MessageBoxImage.Information);
                     return;
                 }
            }
            catch (Exception ex)
            {
                // An exception here is only displayed, and execution falls through to the phase
                // switch below.
                MessageBox.Show(ex.ToString(), "Exception");
            }

            // A true m_bStartFlag means an on phase is running, so this tick begins the off phase
            // (0). A false flag begins the on phase (1). Each branch flips the flag, so successive
            // ticks alternate phases.
            nPhase = m_bStartFlag ? 0 : 1;

            switch (nPhase)
            {
                case 0:
                    {
                        OutputDebugString("Off time start------");
                        dtLastTime = DateTime.Now;
                        // dtFinalTime is only recorded here. The off phase's length comes from
                        // OnOffTimer.Interval, set to byStopDuration for the next tick.
                        dtFinalTime = dtLastTime.AddSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration);
                        OnOffTimer.Interval = TimeSpan.FromSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration);

                        m_bStartFlag = false;
                     
                        // readTimer still running here means the start phase ended without
                        // readTimer_Tick reaching a verdict, so the last stored record is updated
                        // with this end time and speed, marked FAIL and appended again.
                        if (readTimer.IsEnabled)
                        {
                            readTimer.Stop();
                            readTimer.IsEnabled = false;

                            // Add bypassed check item
                            tzSpan = dtLastTime.Subtract(dtBeginOnTestTime);                           
                            // Uses the same speed scaling as readTimer_Tick.
                            double avgSpeed = m_wRunningSpeed / 32767f * m_fMotorSpeedBase;
                            avgSpeed = Math.Round(avgSpeed, 2);

                            m_OnOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                            m_OnOffTestRecordS.dtEndTime = dtLastTime;                 
                            m_OnOffTestRecordS.dCurSpeed = avgSpeed;
                            m_OnOffTestRecordS.dTimeInterval = Math.Round(tzSpan.TotalSeconds, 2);                     
                            m_OnOffTestRecordS.strStatus = "FAIL";
                            m_OnOffTestRecordS.byPassStatus = 0;
                            m_OnOffTestTotalList.Add(m_OnOffTestRecordS);
                        }

                        // A cycle is counted only here, at the end of its on phase, after the stop
                        // duty is written.
                        byte byTmpDuty = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
                        m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTmpDuty;

                        m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = (UInt16)(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt + 1);
                        // Failures are derived rather than counted, so every executed cycle
                        // without a PASS counts as failed. For example, 10 executed with 7 passed
                        // gives 3.
                        m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = (UInt16)(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt - m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt);
                        OutputDebugString("exeCnt:" + m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt);
                    }

                    break;

                case 1:
                    {
                        OutputDebugString("On time start------");
                        dtBeginOnTestTime = DateTime.Now;
                        m_bStartFlag = true;

                        byte byTmpDuty = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
                        m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTmpDuty;

                        // The next tick, which starts the off phase, is due after byStartDuration
                        // seconds; the off phase sets its own interval.
                        OnOffTimer.Interval = TimeSpan.FromSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration);
                        // readTimer samples speed during this on phase until readTimer_Tick
                        // reaches a verdict or the off phase stops it.
                        readTimer.IsEnabled = true;
                        readTimer.Start();
                    }

                    break;
            }

            // Both phases end by sending the updated bySpdCtrl duty, and the returned result is
            // not checked.
            nResult = ExecuteDebugOperation();

        }

        /// <summary>
        /// Every branch that writes a record also stops readTimer, so each on phase gets at most
        /// one record from here. A speed at or above dTgtSpeed passes only inside the detection
        /// window and fails outside it. Not reaching the target within byStartDuration seconds
        /// fails as a timeout, and until then the tick does nothing.
        /// </summary>
        private void readTimer_Tick(object sender, EventArgs e)
        {
            DateTime dtNowTime = DateTime.Now;
            TimeSpan tzSpan = dtNowTime.Subtract(dtBeginOnTestTime);
          
            // m_wRunningSpeed is scaled so that 32767 equals m_fMotorSpeedBase. For example, 16384
            // with a base of 3000 gives about 1500.0458, which rounds to 1500.05.
            double avgSpeed = m_wRunningSpeed / 32767f * m_fMotorSpeedBase;
            avgSpeed = Math.Round(avgSpeed, 2);

            if (avgSpeed >= m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed)
            {
                ParamStructureDef.S_OnOffTestRecordCfg sTmpOffTestRecordS = new ParamStructureDef.S_OnOffTestRecordCfg();

                sTmpOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                sTmpOffTestRecordS.dtEndTime = dtNowTime;
                sTmpOffTestRecordS.dCurSpeed = avgSpeed;
                sTmpOffTestRecordS.dTimeInterval = Math.Round(tzSpan.TotalSeconds, 2);
                OutputDebugString("speed:" + avgSpeed + " time:" + tzSpan.TotalSeconds);
                // Both bounds are inclusive. With min 0.5 and max 2.0, reaching the target at 1.2
                // s passes and at 2.3 s fails.
                if ((tzSpan.TotalSeconds >= m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime) && (tzSpan.TotalSeconds <= m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime))
                {
                    // The pass count rises only here, which is what makes wFailCnt in the off
                    // phase come out as executed minus passed.
                    m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt = (UInt16)(m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt + 1);
                 
                    sTmpOffTestRecordS.strStatus = "PASS";
                    sTmpOffTestRecordS.byPassStatus = 1;

                    m_OnOffTestTotalList.Add(sTmpOffTestRecordS);
                    // m_OnOffTestRecordS keeps the latest record for the off phase of
                    // OnOffTimer_Tick to reuse.
                    m_OnOffTestRecordS = sTmpOffTestRecordS;

                    OutputDebugString("current speed " + avgSpeed + " >= " + m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed + ", pass cnt:" + m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt);
                }
                else
                {
                    sTmpOffTestRecordS.strStatus = "FAIL";
                    sTmpOffTestRecordS.byPassStatus = 0;

                    m_OnOffTestTotalList.Add(sTmpOffTestRecordS);
                    m_OnOffTestRecordS = sTmpOffTestRecordS;
                }

                readTimer.Stop();
                readTimer.IsEnabled = false;
            }
            else if (tzSpan.TotalSeconds >= m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration)
            {
                OutputDebugString("speed:" + avgSpeed + " time:" + tzSpan.TotalSeconds);

                ParamStructureDef.S_OnOffTestRecordCfg sTmpOffTestRecordS = new ParamStructureDef.S_OnOffTestRecordCfg();

                sTmpOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                sTmpOffTestRecordS.dtEndTime = dtNowTime;
                sTmpOffTestRecordS.dTimeInterval = Math.Round(tzSpan.TotalSeconds, 2);
                // Once rounded to two decimals, the interval can equal byStartDuration exactly;
                // adding 0.01 makes a timeout record always show more than the on duration, so
                // 5.00 becomes 5.01.
                if (sTmpOffTestRecordS.dTimeInterval == m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration)
                    sTmpOffTestRecordS.dTimeInterval = sTmpOffTestRecordS.dTimeInterval + 0.01;

                sTmpOffTestRecordS.dCurSpeed = avgSpeed;
                sTmpOffTestRecordS.strStatus = "FAIL";
                sTmpOffTestRecordS.byPassStatus = 0;

                m_OnOffTestTotalList.Add(sTmpOffTestRecordS);
                m_OnOffTestRecordS = sTmpOffTestRecordS;

                readTimer.Stop();
                readTimer.IsEnabled = false;
            }
        }

        //Save On-Off result into excel file
        public void SaveAsExcel(string strFileName)
        {
            // Each call builds a single row stamped with the current date and time from the
            // current fail and fault state, then writes it to strFileName.
            DataTable dt = new DataTable();
            dt.Columns.Add("Date");
            dt.Columns.Add("Time");
            dt.Columns.Add("Body");
            dt.Columns.Add("FailIdx");
            dt.Columns.Add("RealCnt");
            dt.Columns.Add("FaultCode");
            dt.Columns.Add("Status");
            dt.Columns.Add("Remark");
            
            DataRow dr = null;
            DateTime dtTmp = System.DateTime.Now;
            int nTmp = 0;

            dr = dt.NewRow();
            dr["Date"] = dtTmp.ToString("yyyy/MM/dd");
            dr["Time"] = dtTmp.ToString("HH:mm:ss");
            dr["Body"] = "FT8215";


            // FailIdx takes the derived wFailCnt, while RealCnt takes m_wFailRealCnt, which is
            // kept separately.
            nTmp = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
            dr["FailIdx"] = nTmp;
      
            nTmp = m_wFailRealCnt;
            dr["RealCnt"] = nTmp;

            dr["FaultCode"] = m_byOldFaultVal;

            // Status is FAIL for any nonzero m_byOldFaultVal and "/" when it is zero.
            if (m_byOldFaultVal != 0)
                dr["Status"] = "FAIL";
            else
                dr["Status"] = "/";


            dr["Remark"] = m_strFailRemark;       

            // The logged text joins the fault value and the remark, so a fault of 3 with remark
            // "x" logs "3_x".
            string strOldFaultRemark = m_byOldFaultVal.ToString() + "_" + m_strFailRemark;
            OutputDebugString(strOldFaultRemark);
            

            dt.Rows.Add(dr);

            //创建Excel文件的对象
            using (ExcelHelper excelHelper = new ExcelHelper(strFileName))
            {
                // ExcelHelper is disposed when the using block ends, even if DataTableToExcel
                // throws.
                bool bCreateNewSheet = true;
                excelHelper.DataTableToExcel(dt, 0, 1, "Sheet1", true, bCreateNewSheet);
            }
        }
    #endregion OffOn测试处理程序
    }
}
