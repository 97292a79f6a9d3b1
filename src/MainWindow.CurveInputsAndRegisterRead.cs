/*
 * Handles part of a motor-parameter window: it turns pointer positions over a curve chart into
 * readouts, stores radio-button choices and checked text entries in the shared m_sMotorParamCfg
 * structure, and reads a block of device registers into m_byREfuseArr. The mouse handler maps
 * pixels to a percent on X and to a mode-dependent scale on Y, then asks ConvertToCurveY to
 * interpolate along m_fTableCurveXList and m_fTableCurveYList. Most radio and min/max handlers end
 * by calling HandleCtrlModeCurveShow, so the chart reflects the new setting. Text checks parse the
 * box, show a message on rejection and restore text from the config when m_byIsLoadDefault is 1,
 * or from a window resource otherwise. ReadRegister suspends the background read thread, rebuilds
 * the status bar, makes two pass-through reads through DllDebuggerAPI and restores the thread
 * before each return.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace IxbeZo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Updates the two chart labels as the pointer moves. The X pixel becomes a 0..100 percent,
        /// and the output shown is looked up on the configured curve at that percent. Positions
        /// left or right of the plot area show zeros.
        /// </summary>
        private void gridCLCurve_MouseMove(object sender, MouseEventArgs e)
        {
            // The control mode picks the Y scale, the label prefix and the rounding: whole percent
            // for duty, three decimals for current and whole rpm for speed.
            byte byCtrlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode; //control mode, 0:duty 1:current 2:speed

            // These two limits set the top of the Y scale in speed and current modes. Duty mode
            // always uses 100.
            ushort wMaxSpeed = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed;
            float fMaxCurrent = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent;

            //get mouse curve
            System.Windows.Point positionMouse = e.GetPosition(gridCLCurve);
            double dbMouseX = positionMouse.X;
            double dbMouseY = positionMouse.Y;

            // Both values stay 0 when the pointer is outside 50..435 px, so the labels then read
            // "PWM: 0 %" and a zero output.
            ushort wMouseX = 0;
            ushort wMouseY = 0;
            string strLabelPWM = "";
            string strLabelOut = "";

            if (byCtrlMode == 0)
            {
                if (dbMouseX >= 50 && dbMouseX <= 435)//first point is X=55, last point is X=433
                {
                    // In duty mode, x maps from 55 to 0% and 433 to 100%. For example, 244 gives
                    // (244 - 55) / 378 * 100 = 50. Pixels from 50 to 54 give a small negative
                    // value, which is clamped to 0 so that the cast to ushort below cannot wrap.
                    dbMouseX = (dbMouseX - 55) / 378 * 100;
                    if (dbMouseX < 0)
                    {
                        dbMouseX = 0;
                    }

                    // y
                    if (dbMouseY < 35)
                    {
                        dbMouseY = 35;
                    }
                    // Clamping Y to 35..193 px, the plot's vertical extent, keeps the mapped value
                    // below between 0 and the scale's top.
                    if (dbMouseY > 193)
                    {
                        dbMouseY = 193;
                    }

                    // Screen Y grows downward, so the value is inverted: 35 px gives 100 and 193
                    // px gives 0. For example, 114 px gives (1 - 79/158) * 100 = 50.
                    dbMouseY = (1 - ((dbMouseY - 35) / 158)) * 100;

                    // The cast truncates, so 49.9 becomes 49. At 435 px the percent is (380/378) *
                    // 100 ≈ 100.5, which truncates to 100.
                    wMouseX = (ushort)(dbMouseX);
                    // The output duty comes from the curve at the truncated X, rounded to a whole
                    // percent, not from the pointer height computed above.
                    dbMouseY = Math.Round(ConvertToCurveY(wMouseX, dbMouseY), 0);
                    wMouseY = (ushort)(dbMouseY);
                }
                else
                {
                    wMouseX = 0;
                    wMouseY = 0;
                }
                strLabelPWM = "PWM: " + wMouseX.ToString() + " %";
                strLabelOut = "OutDuty: " + wMouseY.ToString() + " %";
            }
            else if (byCtrlMode == 1)
            {
                if (dbMouseX >= 50 && dbMouseX <= 435)//first point point is X=50, last point is X=433
                {
                    // In current and speed modes the X scale starts at 50 px and spans 383 px, so
                    // 241.5 px gives (191.5/383) * 100 = 50. The 50 px lower bound of the range
                    // test keeps this from going negative.
                    dbMouseX = (dbMouseX - 50) / 383 * 100;

                    // y
                    if (dbMouseY < 35)
                    {
                        dbMouseY = 35;
                    }
                    if (dbMouseY > 193)
                    {
                        dbMouseY = 193;
                    }

                    // Y scales to 0..fMaxCurrent. With fMaxCurrent 2.0, 114 px gives 1.0.
                    dbMouseY = (1 - ((dbMouseY - 35) / 158)) * fMaxCurrent;

                    wMouseX = (ushort)(dbMouseX);

                    // The result is rounded to three decimals to match the "0.000" label format.
                    // In this branch wMouseY stays 0, and the label prints dbMouseY directly.
                    dbMouseY = Math.Round(ConvertToCurveY(wMouseX, dbMouseY), 3);
                    strLabelPWM = "PWM: " + wMouseX.ToString() + " %";
                    strLabelOut = "CUR: " + dbMouseY.ToString("0.000");
                }
                else
                {
                    // Outside the plot the current label prints a plain "0" rather than "0.000".
                    wMouseX = 0;
                    wMouseY = 0;

                    {
                        strLabelPWM = "PWM: " + wMouseX.ToString() + " %";
                        strLabelOut = "CUR: " + wMouseY.ToString();

                    }
                }
            }
            else
            {
                if (dbMouseX >= 50 && dbMouseX <= 435)//first point point is X=50, last point is X=433
                {
                    dbMouseX = (dbMouseX - 50) / 383 * 100;

                    // y
                    if (dbMouseY < 35)
                    {
                        dbMouseY = 35;
                    }
                    if (dbMouseY > 193)
                    {
                        dbMouseY = 193;
                    }

                    // Y scales to 0..wMaxSpeed. With wMaxSpeed 3000, 114 px gives 1500.
                    dbMouseY = (1 - ((dbMouseY - 35) / 158)) * wMaxSpeed;

                    wMouseX = (ushort)(dbMouseX);
                    // The curve value is rounded to whole rpm before the cast to ushort, so the
                    // label never shows a fraction.
                    dbMouseY = Math.Round(ConvertToCurveY(wMouseX, dbMouseY), 0);

                    {
                        wMouseY = (ushort)(dbMouseY);
                    }

                    strLabelPWM = "PWM: " + wMouseX.ToString() + " %";
                    strLabelOut = "RPM: " + wMouseY.ToString();

                }
                else
                {
                    wMouseX = 0;
                    wMouseY = 0;

                    {
                        strLabelPWM = "PWM: " + wMouseX.ToString() + " %";
                        strLabelOut = "RPM: " + wMouseY.ToString();
                    }
                }
            }

            // labelRPM receives whichever output the mode produced: duty, current or rpm.
            labelPWM.Content = strLabelPWM;
            labelRPM.Content = strLabelOut;
        }

        /// <summary>
        /// Returns the curve's Y at wMouseX. It copies both point lists to arrays, walks adjacent X
        /// pairs to find the pair that brackets wMouseX, and returns the table Y on an exact match
        /// or the linear interpolation between the pair. With points (0,0), (50,40), (100,100) and
        /// X 75, the first pair is skipped and the second gives 1.2 * 75 - 20 = 70. The search
        /// relies on ascending X. An X below the first point is extrapolated from the first pair,
        /// while an X above the last point, or fewer than two points, gives 0.
        /// </summary>
        private double ConvertToCurveY(double wMouseX, double dbMouseY)
        {
            //Line equation:y = ax + b
            double dbResultY = 0;

            int i = 0;
            float[] m_fTableCurveX;
            float[] m_fTableCurveY;

            // Y is indexed by the same positions as X, so the Y list needs at least as many
            // entries as the X list.
            m_fTableCurveX = new float[m_fTableCurveXList.Count];
            m_fTableCurveY = new float[m_fTableCurveYList.Count];

            m_fTableCurveXList.CopyTo(m_fTableCurveX, 0);
            m_fTableCurveYList.CopyTo(m_fTableCurveY, 0);

            // The bound is Length - 1 because every step also reads entry i + 1.
            for (i = 0; i < m_fTableCurveX.Length - 1; i++)
            {
                if (wMouseX == m_fTableCurveX[i])
                {
                    dbResultY = m_fTableCurveY[i];
                    break;
                }
                else if (wMouseX == m_fTableCurveX[i + 1])
                {
                    dbResultY = m_fTableCurveY[i + 1];
                    break;
                }
                else if (wMouseX > m_fTableCurveX[i + 1])
                {
                    // wMouseX lies beyond this pair, so the search moves on to the next one.
                    continue;
                }
                else
                {
                    // Reaching here means wMouseX is below X[i + 1] and matches neither end, so
                    // the value lies on this segment (or before the first point).
                    dbResultY = PointYAtOneLine(new System.Windows.Point(m_fTableCurveX[i], m_fTableCurveY[i]),
                                                new System.Windows.Point(m_fTableCurveX[i + 1], m_fTableCurveY[i + 1]), wMouseX);
                    break;
                }
            }
            return dbResultY;
        }

        /// <summary>
        /// Evaluates the straight line through two points at x, using slope a and intercept b. For
        /// (0,0) and (50,40) at x = 25: a = 0.8, b = 0 and the result is 20.
        /// </summary>
        public double PointYAtOneLine(Point point1, Point point2, double x)
        {
            double resultY = 0;
            double a = 0;
            double b = 0;
            if (point1.X != point2.X)//x轴上相邻的点x不重合 每两个x之间的cpwm的y的关系式
            {
                a = (point2.Y - point1.Y) / (point2.X - point1.X);
                b = point1.Y - a * point1.X;
                resultY = a * x + b;
            }
            else
            {
                // When the two points share an X, the slope would divide by zero, so the first
                // point's Y is returned instead.
                resultY = point1.Y;
            }
            return resultY;
        }

        /// <summary>
        /// Each Dis/En pair writes opposite values to the same byte. Whichever button of the pair
        /// is clicked, byPwmX98En ends at 1 only when the En button is checked. The chart is then
        /// redrawn.
        /// </summary>
        private void radioBtn_PwmX98Dis_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmX98Dis.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 0;
            }
            else
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 1;
            }
            HandleCtrlModeCurveShow();
        }

        /// <summary>
        /// Mirror of the Dis handler. Checked stores 1 and unchecked stores 0.
        /// </summary>
        private void radioBtn_PwmX98En_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmX98En.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 1;
            }
            else
            {
                m_sMotorParamCfg.m_sTargetSpdCurve.byPwmX98En = 0;
            }
            HandleCtrlModeCurveShow();
        }

        /// <summary>
        /// byPwmOffDis holds 0 when the Dis button is checked and 1 when the En button is checked,
        /// following the values written below.
        /// </summary>
        private void radioBtn_PwmOffDis_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmOffDis.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 0;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 1;
            }
            HandleCtrlModeCurveShow();
        }

        /// <summary>
        /// Mirror of the handler above, storing 1 into byPwmOffDis when checked.
        /// </summary>
        private void radioBtn_PwmOffEn_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmOffEn.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 1;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmOffDis = 0;
            }
            HandleCtrlModeCurveShow();
        }

        /// <summary>
        /// Returns 0 when dCurrent is inside the inclusive range and 1 otherwise. For example, (0,
        /// 4, 4.0) gives 0. NaN gives 1 because every comparison with NaN is false.
        /// </summary>
        public int CheckValueValid(double dMin, double dMax, double dCurrent)
        {
            if (dCurrent >= dMin && dCurrent <= dMax)
            {
            }
            else
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same inclusive test for an unsigned 16-bit value, which is widened to int before
        /// comparing. For example, (0, 200, 201) gives 1.
        /// </summary>
        public int CheckValueValid(int iMin, int iMax, ushort wCurrent)
        {
            if (wCurrent >= iMin && wCurrent <= iMax)
            {

            }
            else
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Only Enter triggers the check. The chart is redrawn only when the entry is accepted.
        /// </summary>
        private void textBox_MinSpeed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int iState = 0;

                iState = CheckSpeedMinValidationNew();

                if (iState == 0)
                {
                    HandleCtrlModeCurveShow();
                }
            }
        }

        /// <summary>
        /// Leaving the box runs the same check as Enter. A rejected entry has already been replaced
        /// with stored text, so the second pass usually finds a value it accepts.
        /// </summary>
        private void textBox_MinSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            int iState = 0;

            iState = CheckSpeedMinValidationNew();
            if (iState == 0)
            {
                HandleCtrlModeCurveShow();
            }
        }

        /// <summary>
        /// Checks the minimum box against half of the current and speed bases and stores an
        /// accepted value. The same box holds a current in mode 1 and a speed in mode 2. Returns 0
        /// when accepted or when no check applies (duty mode, or a mode other than 1 or 2) and 1
        /// when rejected, in which case the text is restored and nothing is stored.
        /// </summary>
        private int CheckSpeedMinValidationNew()
        {
            byte byCtrlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;//control mode, 0:duty 1:current 2:speed

            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;

            // The limits below are read from m_fMotorCurrentBase and m_fMotorSpeedBase after this
            // call.
            CacluCurrenAndSpeedBase();

            int iResut = 0;
            float fCur = m_fMotorCurrentBase / 2.0f;
            // The cast truncates, so a speed base of 2999 gives a limit of 1499. A current base of
            // 6.0 allows 0..3.0.
            uint wSped = (uint)(m_fMotorSpeedBase / 2.0f);
            string strValue = textBox_MinSpeed.Text;

            if (byCtrlMode == 0)
            {
                // do not check min speed.
            }
            else if (byCtrlMode == 1)//current control mode
            {
                float fValue = 0;

                try
                {
                    // Text that is empty or not a number throws and takes the same error path as
                    // an out-of-range value, negative input included.
                    fValue = Single.Parse(strValue);
                    if (fValue < 0.0 || fValue > fCur)
                    {
                        // float.Parse follows the current culture, so the decimal separator the
                        // user types must match it.
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + fCur.ToString());
                        iResut = 1;

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + fCur.ToString());
                    iResut = 1;
                }

                if (iResut != 0)
                {
                    // When m_byIsLoadDefault is 1, the last accepted config value is put back.
                    // Otherwise the default string from the window resources is used.
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent.ToString();
                    }
                    else
                    {
                        textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinCurrent");
                    }
                }
                else
                {
                    // Only accepted values reach the configuration.
                    m_sMotorParamCfg.m_sTargetSpdCurve.fMinCurrent = fValue;
                }
            }
            else if (byCtrlMode == 2)//speed mode
            {
                ushort wValue = 0;


                try
                {
                    // UInt16.Parse throws on negative text and on values above 65535, so only the
                    // upper limit needs an explicit test.
                    wValue = UInt16.Parse(strValue);
                    if (wValue > wSped)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and " + wSped);
                        iResut = 1;

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and " + wSped);
                    iResut = 1;
                }

                if (iResut != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        // Restores the last accepted minimum speed from the config.
                        textBox_MinSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed.ToString();
                    }
                    else
                    {
                        textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinSpeed");
                    }
                }
                else
                {
                    // The accepted minimum speed is stored as an unsigned 16-bit value.
                    m_sMotorParamCfg.m_sTargetSpdCurve.wMinSpeed = wValue;
                }
            }//end if (byCtrlMode == 2)//speed mode

            return (iResut);
        }

        private int CheckSpeedMinValidation()
        {
            int iResut = 0;


            return (iResut);
        }

        /// <summary>
        /// Enter checks the maximum box and redraws the chart only when the value is accepted.
        /// </summary>
        private void textBox_MaxSpeed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int iState = 0;

                iState = CheckSpeedMaxValidationNew();
                if (iState == 0)
                {
                    HandleCtrlModeCurveShow();
                }
            }
        }

        /// <summary>
        /// Focus loss runs the same maximum check as Enter.
        /// </summary>
        private void textBox_MaxSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            int iState = 0;

            iState = CheckSpeedMaxValidationNew();
            if (iState == 0)
            {
                HandleCtrlModeCurveShow();
            }
        }

        /// <summary>
        /// Same flow as the minimum check, but the limits are the full current and speed bases
        /// rather than half. For a speed base of 3000, entries 0..3000 are accepted. The result is
        /// stored into fMaxCurrent or wMaxSpeed, which also set the top of the chart's Y scale in
        /// the mouse handler.
        /// </summary>
        private int CheckSpeedMaxValidationNew()
        {
            byte byCtrlMode = m_sMotorParamCfg.m_sStartCfg.byControlMode;//control mode, 0:duty 1:current 2:speed

            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;

            CacluCurrenAndSpeedBase();

            int iResut = 0;
            float fCur = m_fMotorCurrentBase;
            // The cast truncates any fraction of the speed base.
            uint wSped = (uint)m_fMotorSpeedBase;
            string strValue = textBox_MaxSpeed.Text;

            if (byCtrlMode == 0)
            {
                // do not check max speed.
            }
            else if (byCtrlMode == 1)//current control mode
            {
                float fValue = 0;

                try
                {
                    fValue = Single.Parse(strValue);
                    if (fValue < 0.0 || fValue > fCur)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + fCur.ToString());
                        iResut = 1;

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + fCur.ToString());
                    iResut = 1;
                }

                if (iResut != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        // The restored current uses three decimals, matching the chart label
                        // format.
                        textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent.ToString("0.000");
                    }
                    else
                    {
                        textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxCurrent");
                    }
                }
                else
                {
                    m_sMotorParamCfg.m_sTargetSpdCurve.fMaxCurrent = fValue;
                }
            }
            else if (byCtrlMode == 2)
            {
                ushort wValue = 0;

                try
                {
                    wValue = UInt16.Parse(strValue);
                    if (wValue > wSped)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and " + wSped);
                        iResut = 1;

                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and " + wSped);
                    iResut = 1;
                }

                if (iResut != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed.ToString();
                    }
                    else
                    {
                        textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxSpeed");
                    }
                }
                else
                {
                    // wMaxSpeed feeds the Y scale of the speed-mode readout above.
                    m_sMotorParamCfg.m_sTargetSpdCurve.wMaxSpeed = wValue;
                }
            }//end if (byCtrlMode == 2)//speed mode
            return (iResut);
        }

        private int CheckSpeedMaxValidation()
        {
            int iResut = 0;

            return (iResut);
        }

        /// <summary>
        /// Stores the curve setting and redraws before changing controls. When Dis is checked, all
        /// three Y25/Y50/Y75 label, slider and text box groups are disabled.
        /// </summary>
        private void radioBtn_CurveSpdDis_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_CurveSpdDis.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 0;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 1;
            }
            HandleCtrlModeCurveShow();

            if (rb == true && rb.HasValue)
            {
                label_Y25.IsEnabled = false;
                slider_Y25.IsEnabled = false;
                textBox_Y25.IsEnabled = false;

                label_Y50.IsEnabled = false;
                slider_Y50.IsEnabled = false;
                textBox_Y50.IsEnabled = false;

                label_Y75.IsEnabled = false;
                slider_Y75.IsEnabled = false;
                textBox_Y75.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enabling the three Y point groups happens only in duty mode (control mode 0). In the
        /// other modes they are left as they were.
        /// </summary>
        private void radioBtn_CurveSpdEn_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_CurveSpdEn.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 1;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byCurveEnSpd = 0;
            }
            HandleCtrlModeCurveShow();

            if (rb == true && rb.HasValue)
            {
                if (m_sMotorParamCfg.m_sStartCfg.byControlMode == 0)
                {
                    label_Y25.IsEnabled = true;
                    slider_Y25.IsEnabled = true;
                    textBox_Y25.IsEnabled = true;

                    label_Y50.IsEnabled = true;
                    slider_Y50.IsEnabled = true;
                    textBox_Y50.IsEnabled = true;

                    label_Y75.IsEnabled = true;
                    slider_Y75.IsEnabled = true;
                    textBox_Y75.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// byPwmRevEn is 0 when Dis is checked and 1 otherwise.
        /// </summary>
        private void radioBtn_PwmRevDis_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmRevDis.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 1;
            }
            HandleCtrlModeCurveShow();
        }

        /// <summary>
        /// Mirror of the Dis handler, storing 1 when En is checked.
        /// </summary>
        private void radioBtn_PwmRevEn_Click(object sender, RoutedEventArgs e)
        {
            bool? rb = radioBtn_PwmRevEn.IsChecked;

            if (rb == true && rb.HasValue)
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 1;
            }
            else
            {
                m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0;
            }
            HandleCtrlModeCurveShow();

        }

        /// <summary>
        /// Reads 35 registers at addresses 133..167, then 4 registers at addresses 4, 6, 2 and 3,
        /// and copies the low byte of each into m_byREfuseArr[0..38] in that order, moving the
        /// status-bar progress to 20, 40 and 100 percent. Returns 0 on success. It returns 2 when
        /// option setup fails, and a nonzero transfer or GetCommStatus or ScanI2CAddrDevID result
        /// unchanged. It returns m_byCommunicationStatus (1) when the device still does not answer.
        /// RestoreReadThread runs before each return.
        /// </summary>
        public int ReadRegister()
        {
            int stateRs = 0;

            //stop auto read register value by a thread of routine
            SurspendReadThread();

            //statubar read register start.........
            statusBar1.Items.Clear();

            //adding field device
            TextBlock textBlockDevice = new TextBlock();
            // The status bar is rebuilt in a fixed order: 0 "Device:", 1 device text, 2 elapsed
            // label, 3 elapsed value, 4 flag ellipse, 5 message, 6 progress bar. The later
            // GetItemAt(3) and GetItemAt(6) casts depend on this order.
            textBlockDevice.Text = "Device:";
            textBlockDevice.Width = 50;
            textBlockDevice.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            statusBar1.Items.Add(textBlockDevice);

            TextBlock textBlockDeviceID = new TextBlock();
            textBlockDeviceID.Text = "reading reg...";
            textBlockDeviceID.Width = 80;
            textBlockDeviceID.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            textBlockDeviceID.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            statusBar1.Items.Add(textBlockDeviceID);

            //adding elapsed time
            TextBlock textBlockElapsedLabel = new TextBlock();
            textBlockElapsedLabel.Text = "Elaps Time:";
            textBlockElapsedLabel.Width = 80;
            statusBar1.Items.Add(textBlockElapsedLabel);

            //adding field 
            TextBlock textBlockElapsedTime = new TextBlock();
            textBlockElapsedTime.Text = "00:00:00";
            textBlockElapsedTime.Width = 80;

            statusBar1.Items.Add(textBlockElapsedTime);

            //adding the flag field
            Ellipse flagCommClone = new Ellipse();
            flagCommClone.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            flagCommClone.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            flagCommClone.Width = 12;
            flagCommClone.Height = 12;
            // The new ellipse uses the same brush object as flagEllipse, so it shows the current
            // flag colour.
            flagCommClone.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(flagCommClone);

            //adding the message field
            TextBlock textBlockMsg = new TextBlock();
            textBlockMsg.Text = lblMessage.Content.ToString();
            textBlockMsg.Width = 80;
            statusBar1.Items.Add(textBlockMsg);

            //*******adding the Prorgress Bar field
            ProgressBar pBar = new ProgressBar();

            pBar.Width = 480;
            pBar.Height = 20;

            // The animation moves the bar from its current value to 20 over one second, out of the
            // progress bar's default 0..100 range.
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation doubleanimation = new DoubleAnimation(20, duration);

            pBar.BeginAnimation(RangeBase.ValueProperty, doubleanimation);

            ToolTip toolTip = new ToolTip();
            toolTip.Content = "reading efs: 20%";
            pBar.ToolTip = toolTip;

            statusBar1.Items.Add(pBar);

            //update elapsed time each seconds
            dtBeginTime = System.DateTime.Now;

            // The first block is 35 registers at consecutive addresses 133 + i, which gives
            // 133..167, with values cleared before the read.
            sPreReg.byRegisterNum = 35;

            for (int i = 0; i < sPreReg.byRegisterNum; i++)
            {
                sPreReg.adwRegAdd[i] = (uint)(133 + i);
                sPreReg.adwRegVal[i] = 0;
            }

            // When option setup reports false, the read stops with code 2 before any transfer.
            if (!DllDebuggerAPI.DLL_GPLB32SetOptType(4, 19))
            {
                //EEPROM operation fail message
                stateRs = 2;
                RestoreReadThread();
                return (stateRs);
            }


            // Up to three attempts. A nonzero transfer or status result returns at once without
            // retrying. m_byCommunicationStatus 1 means no answer. On the second attempt
            // ScanI2CAddrDevID runs, and if the status is still 1 afterwards the read stops. Any
            // other status ends the loop.
            for (int reTryCount = 0; reTryCount < 3; reTryCount++)
            {
                stateRs = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0,  ref sPreReg);

                if (stateRs != 0)
                {
                    RestoreReadThread();
                    return (stateRs);
                }

                //get communication status

                stateRs |= GetCommStatus();
                if (stateRs != 0)
                {
                    RestoreReadThread();

                    MessageBox.Show("usb communication fail.");
                    return (stateRs);
                }


                //comunication fail
                if (m_byCommunicationStatus == 1)
                {
                    if (reTryCount == 1)
                    {
                        stateRs = ScanI2CAddrDevID();
                        if (stateRs != 0)
                        {
                            RestoreReadThread();
                            MessageBox.Show("usb communication fail.");
                            return (stateRs);
                        }
                        else
                        {
                            if (m_byCommunicationStatus == 1)
                            {
                                RestoreReadThread();
                                return (m_byCommunicationStatus);
                            }
                        }
                    }
                }
                else //comunication success
                {
                    break;
                }
            }
            // This covers a third failed attempt: attempts 0 and 1 fail, the scan succeeds,
            // attempt 2 also fails, and the loop ends with status 1.
            if (m_byCommunicationStatus == 1)
            {
                RestoreReadThread();
                return (m_byCommunicationStatus);
            }

            uint dwRegAdd = 0;

            sPreReg.byRegisterNum = 35;

            // Each returned value goes into m_byREfuseArr at the same index. The (byte) cast keeps
            // only the low 8 bits, so 0x1A5 would be stored as 0xA5.
            for (int i = 0; i < sPreReg.byRegisterNum; i++)
            {
                if (i <= 34)
                {
                    dwRegAdd = (byte)sPreReg.adwRegAdd[i];
                    m_byREfuseArr[i] = (byte)sPreReg.adwRegVal[i];
                }
                else
                {
                    dwRegAdd = (byte)sPreReg.adwRegAdd[i];
                    m_byREfuseArr[i] = (byte)sPreReg.adwRegVal[i];
                }
            }

            //ProcessBar
            // Item 6 is the progress bar added above. This cast depends on the add order staying
            // unchanged.
            ProgressBar pBar1 = (ProgressBar)statusBar1.Items.GetItemAt(6);//end index

            // The bar advances to 40 percent once the first block has been copied.
            Duration duration1 = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation doubleanimation1 = new DoubleAnimation(40, duration1);

            pBar1.BeginAnimation(RangeBase.ValueProperty, doubleanimation1);

            ToolTip toolTip1 = new ToolTip();
            toolTip1.Content = "reading:40%";
            pBar1.ToolTip = toolTip1;

            statusBar1.Items.Refresh();

            // sPreReg's count grows to 39 so that, after the loop below appends entries 35..38, it
            // describes both blocks. Its arrays must hold at least 39 entries.
            sPreCcfgReg.byRegisterNum = 4;
            sPreReg.byRegisterNum += sPreCcfgReg.byRegisterNum;

            // The second block reads addresses 4, 6, 2 and 3 in that order, with values cleared
            // first.
            for (int i = 0; i < sPreCcfgReg.byRegisterNum; i++)
            {
                if (i == 0)
                    sPreCcfgReg.adwRegAdd[i] = 4;
                else if(i == 1)
                    sPreCcfgReg.adwRegAdd[i] = 6;
                else if(i == 2)
                    sPreCcfgReg.adwRegAdd[i] = 2;
                else
                   sPreCcfgReg.adwRegAdd[i] = 3;
                sPreCcfgReg.adwRegVal[i] = 0;
            }
            // The option setup is repeated before the second transfer. This block has no retry,
            // and any failure returns at once.
            if (!DllDebuggerAPI.DLL_GPLB32SetOptType(4, 19))
            {
                stateRs = 2;
                RestoreReadThread();
                return (stateRs);
            }
            stateRs = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0, ref sPreCcfgReg);

            if (stateRs != 0)
            {
                RestoreReadThread();
                return (stateRs);
            }

            dwRegAdd = 0;
            // The second block's bytes land at m_byREfuseArr[35..38] and are appended to sPreReg.
            // For example, the value read from address 6 ends up at index 36.
            for (int i = 0; i < sPreCcfgReg.byRegisterNum; i++)
            {
                dwRegAdd = (byte)sPreCcfgReg.adwRegAdd[i];
                m_byREfuseArr[35 + i] = (byte)sPreCcfgReg.adwRegVal[i];

                sPreReg.adwRegAdd[35 + i] = dwRegAdd;
                sPreReg.adwRegVal[35 + i] = (byte)sPreCcfgReg.adwRegVal[i];
            }

            // Blocks the calling thread for 10 ms. The pause is counted in the elapsed time below.
            Thread.Sleep(10);

            //update elapsed time each seconds
            dtEndTime = System.DateTime.Now;

            // The elapsed time runs from the moment before the first transfer to here, so retries
            // and the scan are included.
            TimeSpan timeSpan = dtEndTime.Subtract(dtBeginTime);
            // Shows hours through hundredths, for example "00:00:01.23".
            string strConvertTime = timeSpan.ToString(@"hh\:mm\:ss\.ff");

            // Item 3 is the elapsed-time text block that was created with "00:00:00".
            TextBlock textBlockElapsedValue = (TextBlock)statusBar1.Items.GetItemAt(3);
            textBlockElapsedValue.Text = strConvertTime;
            statusBar1.Items.Refresh();

            //move progress bar

            ProgressBar pBar2 = (ProgressBar)statusBar1.Items.GetItemAt(6);//end index, index start from zero

            Duration duration2 = new Duration(TimeSpan.FromSeconds(1));
            // The final animation fills the bar to 100 percent.
            DoubleAnimation doubleanimation2 = new DoubleAnimation(100, duration2);

            pBar2.BeginAnimation(RangeBase.ValueProperty, doubleanimation2);

            ToolTip toolTip2 = new ToolTip();
            toolTip2.Content = "100%, read register completely";

            pBar2.ToolTip = toolTip2;

            statusBar1.Items.Refresh();

            // The read data is logged only on the success path, before the read thread is resumed.
            LogReadDataToTxt();

            RestoreReadThread();

            // stateRs here holds the second transfer's result, which is 0 on this path.
            return (stateRs);
        }

        /// <summary>
        /// Accepts 0..32768 (0x8000). ushort.Parse throws on negatives, non-numbers and values
        /// above 65535, and the test below rejects 32769..65535. A rejected entry is replaced with
        /// stored text.
        /// </summary>
        private void textBox_EBw_LostFocus(object sender, RoutedEventArgs e)
        {
            int iState = 0;
            string strValue = textBox_EBw.Text;

            //check the input valid
            try
            {
                ushort wValue = ushort.Parse(strValue);
                if (wValue > 0x8000)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 32768.");
                    iState = 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("invalid value, please input decimal integer between 0 and 32768.");
                iState = 1;
            }

            if (iState != 0)
            {
                if (m_byIsLoadDefault == 1)//run in form default data
                {
                    textBox_EBw.Text = m_sMotorParamCfg.m_sFocParamCfg.wEbw.ToString();
                }
                else
                {
                    textBox_EBw.Text = (string)this.FindResource("Cfg_FocEbwTxtBox");
                }
            }
        }

        /// <summary>
        /// byte.Parse throws above 255 or on negatives, and the test rejects 201..255, so 0..200
        /// remains. On rejection the text is restored from the float fAtoBw or from the resource
        /// string.
        /// </summary>
        private void textBox_AtoBw_LostFocus(object sender, RoutedEventArgs e)
        {
            int iState = 0;
            string strValue = textBox_AtoBw.Text;

            //check the input valid
            try
            {
                byte wValue = byte.Parse(strValue);

                if (wValue > 200)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 200.");
                    iState = 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("invalid value, please input decimal integer between 0 and 200.");
                iState = 1;
            }

            if (iState != 0)
            {
                if (m_byIsLoadDefault == 1)//run in form default data
                {
                    textBox_AtoBw.Text = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw.ToString();
                }
                else
                {
                    textBox_AtoBw.Text = (string)this.FindResource("Cfg_FocAtoBw");
                }
            }
        }

        /// <summary>
        /// Accepts 0.001..10.000 inclusive. "0" is rejected and "10" is accepted. A rejected entry
        /// is replaced with the last config value or the resource default.
        /// </summary>
        private void textBox_StartCurrent_LostFocus(object sender, RoutedEventArgs e)
        {
            string strValue = textBox_StartCurrent.Text;
            int iState = 0;

            {
                //check the input valid
                try
                {
                    float fValue = float.Parse(strValue);
                    if (fValue < 0.001 || fValue > 10.000)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.001 and 10.000.");
                        iState = 1;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input float data between 0.001 and 10.000.");
                    iState = 1;
                }

                if (iState != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        textBox_StartCurrent.Text = m_sMotorParamCfg.m_sStartCfg.fStartCurrent.ToString();
                    }
                    else
                    {
                        textBox_StartCurrent.Text = (string)this.FindResource("Cfg_StartCurrent");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts 0.0..4.0 inclusive. Text that is empty or not a number takes the same rejection
        /// path as an out-of-range value.
        /// </summary>
        private void textBox_DQKp_LostFocus(object sender, RoutedEventArgs e)
        {
            string strValue = textBox_DQKp.Text;
            int iState = 0;


            {
                //check the input valid
                try
                {
                    float fValue = float.Parse(strValue);
                    if (fValue < 0.0 || fValue > 4.0)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                        iState = 1;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                    iState = 1;
                }

                if (iState != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        textBox_DQKp.Text = m_sMotorParamCfg.m_sRunCfg.fDqKp.ToString();
                    }
                    else
                    {
                        textBox_DQKp.Text = (string)this.FindResource("Cfg_RunDQKP");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts 0.0..0.5 inclusive. For example, "0.5" passes and "0.51" is rejected, and the
        /// restored text comes from fDqKi or the resource default.
        /// </summary>
        private void textBox_DQKi_LostFocus(object sender, RoutedEventArgs e)
        {
            string strValue = textBox_DQKi.Text;
            int iState = 0;


            {
                //check the input valid
                try
                {
                    float fValue = float.Parse(strValue);
                    if (fValue < 0.0 || fValue > 0.5)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and 0.500");
                        iState = 1;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 0.500");
                    iState = 1;
                }

                if (iState != 0)
                {
                    if (m_byIsLoadDefault == 1)//run in form default data
                    {
                        textBox_DQKi.Text = m_sMotorParamCfg.m_sRunCfg.fDqKi.ToString();
                    }
                    else
                    {
                        textBox_DQKi.Text = (string)this.FindResource("Cfg_RunDQKI");
                    }
                }
            }
        }
    }
}
