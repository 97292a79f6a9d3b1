/*
 * Sets which motor-configuration controls in the main window can be edited, and fills the min/max
 * curve fields, from the chosen alignment mode and control mode. The alignment handler turns on at
 * most one group of alignment controls and turns off the rest. The curve handler writes the
 * labels, tooltips, length limits and text of the min/max boxes from m_sMotorParamCfg. It then
 * calls HandleCurveCtrl to lock or unlock the curve point controls, and ends with
 * HandleCtrlModeCurveShow. m_byPreCtrlMode is shared state: modes 2 and 1 set it, and any other
 * mode reads it to choose whether the min/max boxes show speeds or currents.
 */
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;


using IxbeZo;

using System.Xml.Serialization;

using NPOI.HPSF;
using NPOI.HSSF.Util;


namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        #region 对轴设置

        /// <summary>
        /// Splits the alignment controls into three groups: the duty and time radio buttons, the
        /// RPD10, RPD11 and RPD12 controls, and the RPD20 and RPD21 controls. Each mode turns on at
        /// most one group and turns off the others, and the method returns 0 in every case.
        /// </summary>
        private int HandleAlignDisplay(byte byAlignType)
        {
           

            bool bEnabled = false;

            // NA turns off all three groups. A mode that matches none of the three named values
            // falls to the final else and turns on only the RPD2x group.
            if (byAlignType == (byte)TYPE_ALIGN_MODE.TYPE_ALIGN_MD_NA)
            {
                //无对轴     设置为不可写
                radioBtn_AlignDuty_p6.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p12.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p18.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p24.IsEnabled = bEnabled;

                radioBtn_AlignTime_04s.IsEnabled = bEnabled;
                radioBtn_AlignTime_08s.IsEnabled = bEnabled;
                radioBtn_AlignTime_12s.IsEnabled = bEnabled;
                radioBtn_AlignTime_16s.IsEnabled = bEnabled;

                radioBtn_RPD10_6us.IsEnabled = bEnabled;
                radioBtn_RPD10_4us.IsEnabled = bEnabled;
                radioBtn_RPD11_2us.IsEnabled = bEnabled;
                radioBtn_RPD11_4us.IsEnabled = bEnabled;
                textBlock_RPD12.IsEnabled = bEnabled;
                slider_RPD12.IsEnabled = bEnabled;



                radioBtn_RPD20_6us.IsEnabled = bEnabled;
                radioBtn_RPD20_4us.IsEnabled = bEnabled;
                textBlock_RPD21.IsEnabled = bEnabled;
                slider_RPD21.IsEnabled = bEnabled;
            }
            else if (byAlignType == (byte)TYPE_ALIGN_MODE.TYPE_ALIGN_MD_STA_STOP)
            {
                //启动对轴方式     设置为可写
                bEnabled = true;
                radioBtn_AlignDuty_p6.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p12.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p18.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p24.IsEnabled = bEnabled;

                radioBtn_AlignTime_04s.IsEnabled = bEnabled;
                radioBtn_AlignTime_08s.IsEnabled = bEnabled;
                radioBtn_AlignTime_12s.IsEnabled = bEnabled;
                radioBtn_AlignTime_16s.IsEnabled = bEnabled;



                // STA_STOP turns on only the duty and time group, so bEnabled is set back to false
                // before the RPD controls.
                bEnabled = false;
                radioBtn_RPD10_6us.IsEnabled = bEnabled;
                radioBtn_RPD10_4us.IsEnabled = bEnabled;
                radioBtn_RPD11_2us.IsEnabled = bEnabled;
                radioBtn_RPD11_4us.IsEnabled = bEnabled;
                textBlock_RPD12.IsEnabled = bEnabled;
                slider_RPD12.IsEnabled = bEnabled;



                radioBtn_RPD20_6us.IsEnabled = bEnabled;
                radioBtn_RPD20_4us.IsEnabled = bEnabled;
                textBlock_RPD21.IsEnabled = bEnabled;
                slider_RPD21.IsEnabled = bEnabled;


            }
            else if (byAlignType == (byte)TYPE_ALIGN_MODE.TYPE_ALIGN_MD_STA_JUMP)
            {
                //启动对轴方式     设置为可写
                bEnabled = false;
                radioBtn_AlignDuty_p6.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p12.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p18.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p24.IsEnabled = bEnabled;

                radioBtn_AlignTime_04s.IsEnabled = bEnabled;
                radioBtn_AlignTime_08s.IsEnabled = bEnabled;
                radioBtn_AlignTime_12s.IsEnabled = bEnabled;
                radioBtn_AlignTime_16s.IsEnabled = bEnabled;



                // STA_JUMP turns on only the RPD1x group. The flag is set to true here and back to
                // false right after, so the RPD2x controls stay locked.
                bEnabled = true;
                radioBtn_RPD10_6us.IsEnabled = bEnabled;
                radioBtn_RPD10_4us.IsEnabled = bEnabled;
                radioBtn_RPD11_2us.IsEnabled = bEnabled;
                radioBtn_RPD11_4us.IsEnabled = bEnabled;
                textBlock_RPD12.IsEnabled = bEnabled;
                slider_RPD12.IsEnabled = bEnabled;
                bEnabled = false;
                radioBtn_RPD20_6us.IsEnabled = bEnabled;
                radioBtn_RPD20_4us.IsEnabled = bEnabled;
                textBlock_RPD21.IsEnabled = bEnabled;
                slider_RPD21.IsEnabled = bEnabled;


            }
            else
            {
                //启动对轴方式     设置为可写
                bEnabled = false;
                radioBtn_AlignDuty_p6.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p12.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p18.IsEnabled = bEnabled;
                radioBtn_AlignDuty_p24.IsEnabled = bEnabled;

                radioBtn_AlignTime_04s.IsEnabled = bEnabled;
                radioBtn_AlignTime_08s.IsEnabled = bEnabled;
                radioBtn_AlignTime_12s.IsEnabled = bEnabled;
                radioBtn_AlignTime_16s.IsEnabled = bEnabled;


                radioBtn_RPD10_6us.IsEnabled = bEnabled;
                radioBtn_RPD10_4us.IsEnabled = bEnabled;
                radioBtn_RPD11_2us.IsEnabled = bEnabled;
                radioBtn_RPD11_4us.IsEnabled = bEnabled;
                textBlock_RPD12.IsEnabled = bEnabled;
                slider_RPD12.IsEnabled = bEnabled;


                // In this last case, only the RPD20 and RPD21 controls are left editable.
                bEnabled = true;

                radioBtn_RPD20_6us.IsEnabled = bEnabled;
                radioBtn_RPD20_4us.IsEnabled = bEnabled;
                textBlock_RPD21.IsEnabled = bEnabled;
                slider_RPD21.IsEnabled = bEnabled;

            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Passing true makes the min/max fields and XON0 editable and locks the Y points. Passing
        /// false does the reverse, but Y25, Y50 and Y75 become editable only in duty mode with the
        /// speed curve on. Always returns 0.
        /// </summary>
        private int HandleCurveCtrl(byte byCtrlMode,bool bEnabled)
        {

            // A working copy is needed because the Y25, Y50 and Y75 block below reuses the
            // variable with a value that may differ from the argument.
            bool bEnableTemp = bEnabled;

            label_MinSpeed.IsEnabled = bEnableTemp;
            label_MaxSpeed.IsEnabled = bEnableTemp;
            textBox_MinSpeed.IsEnabled = bEnableTemp;
            textBox_MaxSpeed.IsEnabled = bEnableTemp;


            label_XON0.IsEnabled = bEnableTemp;
            slider_XON0.IsEnabled = bEnableTemp;
            textBox_XON0.IsEnabled = bEnableTemp;
            textBlock_XON0.IsEnabled = bEnableTemp;
            label_XON0_Percent.IsEnabled = bEnableTemp;

            // YON always takes the opposite state of the min/max and XON0 controls, so exactly one
            // of those two sets is editable.
            label_YON.IsEnabled = !bEnableTemp;
            slider_YON.IsEnabled = !bEnableTemp;
            textBox_YON.IsEnabled = !bEnableTemp;
            textBlock_YON.IsEnabled = !bEnableTemp;
            label_YON_Percent.IsEnabled = !bEnableTemp;




            // Example: with mode 0, the speed curve on, and bEnabled false, the flag stays false
            // and Y25, Y50 and Y75 become editable. With the curve off, or in any other mode, the
            // next branch sets it to true and the three points are locked.
            if((byCtrlMode == 0)&&(m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd == 1))
            {
                bEnableTemp = bEnabled;
            }
            else
            {
                bEnableTemp = true;
            }

            // Y25, Y50 and Y75 take the opposite state of bEnableTemp: the same state as YON in
            // duty mode with the speed curve on, and locked otherwise, as the curve radio buttons
            // do.
            label_Y25.IsEnabled = !bEnableTemp;
            slider_Y25.IsEnabled = !bEnableTemp;
            textBox_Y25.IsEnabled = !bEnableTemp;
            textBlock_Y25.IsEnabled = !bEnableTemp;
            label_Y25_Percent.IsEnabled = !bEnableTemp;

            label_Y50.IsEnabled = !bEnableTemp;
            slider_Y50.IsEnabled = !bEnableTemp;
            textBox_Y50.IsEnabled = !bEnableTemp;
            textBlock_Y50.IsEnabled = !bEnableTemp;
            label_Y50_Percent.IsEnabled = !bEnableTemp;

            label_Y75.IsEnabled = !bEnableTemp;
            slider_Y75.IsEnabled = !bEnableTemp;
            textBox_Y75.IsEnabled = !bEnableTemp;
            textBlock_Y75.IsEnabled = !bEnableTemp; 
            label_Y75_Percent.IsEnabled = !bEnableTemp;














            return 0;
        }
        /// <summary>
        /// Builds the curve panel for a control mode: 2 for speed, 1 for current, and any other
        /// value for the remaining mode. It always ends by calling HandleCtrlModeCurveShow and
        /// returns 0.
        /// </summary>
        int HandleCurveCfgSpeedDisplay(byte byCtrlMode)
        {
            byte byCurveEnSpd;

            if (byCtrlMode == 2) //调速
            {

	            // Remembering the mode lets a later call with a different mode keep showing the
	            // speed values in the min/max boxes.
	            m_byPreCtrlMode = 2;
                //曲线使能
           
	            label_MinSpeed.Content = "MinSpeed";
	            label_MaxSpeed.Content = "MaxSpeed";
	            textBox_MinSpeed.ToolTip = "range:0-60000 integer";
	            textBox_MaxSpeed.ToolTip = "range:0-60000 integer";
	            // Five characters fit the largest allowed value, 60000.
	            textBox_MinSpeed.MaxLength = 5;
	            textBox_MaxSpeed.MaxLength = 5;

	            textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed.ToString();
	            textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed.ToString();

                // The argument true unlocks min/max and XON0 and locks YON. Because the mode is
                // not 0, Y25, Y50 and Y75 are locked as well.
                HandleCurveCtrl(byCtrlMode, true);

                //起动爬升时间只有在纯方波下面才能修改，
                 if(m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd == (byte)TYPE_SPEED_CTRL_MODE.TYPE_SPD_MD_PWM_WM)
                {
                    // The start-time combo box is editable only in speed mode, and only when the
                    // speed control mode is TYPE_SPD_MD_PWM_WM.
                    comboBox_StartClk.IsEnabled = true;
                }
                else
                {
                     comboBox_StartClk.IsEnabled = false;
                }

            }
            else if (byCtrlMode == 1) //电流
            {
             

                m_byPreCtrlMode = 1;
	
	            label_MinSpeed.Content = "MinCurrent";
	            label_MaxSpeed.Content = "MaxCurrent";


	            textBox_MinSpeed.ToolTip = "range:0.000-10.000 float";
	            textBox_MaxSpeed.ToolTip = "range:0.000-10.000 float";
	            // Six characters fit "10.000", the longest value in the stated range with three
	            // decimals.
	            textBox_MinSpeed.MaxLength = 6;
	            textBox_MaxSpeed.MaxLength = 6;



	            // The "0.000" format always shows three decimals, which matches the tooltip range
	            // and the length limit.
	            textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent.ToString("0.000");
	            textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent.ToString("0.000");
                HandleCurveCtrl(byCtrlMode, true);

                comboBox_StartClk.IsEnabled = false;

            }
            else
            {
                // Other modes keep the min/max boxes in the units of the last speed or current
                // mode. If m_byPreCtrlMode is neither 2 nor 1, the labels and text are left as
                // they are.
                if (m_byPreCtrlMode == 2)
                {
                    label_MinSpeed.Content = "MinSpeed";
                    label_MaxSpeed.Content = "MaxSpeed";

                    textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed.ToString();
                    textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed.ToString();
                }

                if (m_byPreCtrlMode == 1)
                {
                    label_MinSpeed.Content = "MinCurrent";
                    label_MaxSpeed.Content = "MaxCurrent";
                    textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent.ToString("0.000");
                    textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent.ToString("0.000");
                }



                byCurveEnSpd = m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd;
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = byCurveEnSpd;
                // A stored value of 0 checks the disable radio button, and any non-zero value
                // checks the enable radio button.
                if (byCurveEnSpd == 0)
                    radioBtn_CurveSpdDis.IsChecked = true;
                else
                    radioBtn_CurveSpdEn.IsChecked = true;

    



                // The argument false locks min/max and XON0 and unlocks YON. Y25, Y50 and Y75 are
                // unlocked only when the mode is 0 and byCurveEnSpd is 1.
                HandleCurveCtrl(byCtrlMode,false);

                 // The start-time combo box is locked in every mode except speed.
                 comboBox_StartClk.IsEnabled = false;

     

            }

	      


            // Called after every branch, once the labels, text and enabled states above have been
            // set.
            HandleCtrlModeCurveShow();

            return (0);
        }



    }
}
