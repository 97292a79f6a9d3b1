/*
 * Validates motor-configuration text boxes on a WPF window when each loses focus. Each handler
 * parses the box's text, checks it against a fixed or derived range, and on a parse failure or
 * out-of-range value shows a message box and rewrites the box. The replacement comes from the
 * loaded configuration structure m_sMotorParamCfg when m_byIsLoadDefault equals 1, and otherwise
 * from a named XAML resource. The speed and current limits are derived by zeroing the three base
 * fields, calling CacluCurrenAndSpeedBase, and then reading the base fields, so those handlers
 * depend on that call filling them in. Accepted text is left exactly as typed; none of these
 * handlers writes it into the configuration structure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using IxbeZo;
using System.Security.Principal;
using Microsoft.Win32;

namespace IxbeZo
{
    public partial class MainWindow : Window
    {


        /// <summary>
        /// Accepts a float from 0.0 to 4.0 inclusive for the WKp box. float.Parse uses the current
        /// culture, so "2.5" passes where the decimal separator is a dot. Empty text or "abc"
        /// throws and lands in the catch. "NaN" parses, but both comparisons are false, so it is
        /// rejected like an out-of-range value.
        /// </summary>
        private void textBox_WKp_LostFocus(object sender, RoutedEventArgs e)
        {
            string m_strWKp;

            m_strWKp = textBox_WKp.Text;

            // Set to 1 by either failure path (out of range or unparsable). It is the only signal
            // the restore step at the end reads, so both paths must set it.
            int nCancel = 0;

            try
            {
                float fTemp = float.Parse(m_strWKp);
                bool bRetFloat;

                bRetFloat = (fTemp >= (float)0.0) && (fTemp <= (float)4.0);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                nCancel = 1;
            }

            // Only rejected input is overwritten. A valid entry such as "3.0" skips the block
            // below and stays in the box unchanged.
            bool bret = (nCancel == 0);

            if (!bret)
            {
                // Chooses the fallback source. A flag of 1 restores the value held in
                // m_sMotorParamCfg; any other value restores the resource string. FindResource
                // throws if the key is not found, and that exception is not caught here.
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_WKp.Text = m_sMotorParamCfg.m_sRunCfg.fWKp.ToString();
                }
                else
                {
                    textBox_WKp.Text = FindResource("Cfg_RunWKP").ToString();
                }
            }
        }

        /// <summary>
        /// Same pattern as the WKp handler but with a tighter range of 0.0 to 0.5 inclusive. For
        /// example, "0.25" is kept, while "0.6" triggers the message and a restore from fWKi or the
        /// Cfg_RunWKI resource.
        /// </summary>
        private void textBox_WKi_LostFocus(object sender, RoutedEventArgs e)
        {
            string m_strWKi;

            m_strWKi = textBox_WKi.Text;

            int nCancel = 0;

            try
            {
                // Any exception from parsing, including an overflow such as "1e40" or a null text,
                // is handled by the catch below with the same message as an out-of-range value.
                float fTemp = float.Parse(m_strWKi);
                bool bRetFloat;

                bRetFloat = (fTemp >= (float)0.0) && (fTemp <= (float)0.5);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and 0.500");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and 0.500");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_WKi.Text = m_sMotorParamCfg.m_sRunCfg.fWKi.ToString();
                }
                else
                {
                    textBox_WKi.Text = FindResource("Cfg_RunWKI").ToString();
                }
            }
        }


        /// <summary>
        /// Accepts an unsigned integer from 0 up to one quarter of the motor speed base. The base
        /// fields are reset and recalculated on every focus loss, so the limit follows whatever the
        /// calculation produces at that moment.
        /// </summary>
        private void textBox_LockMinSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int nCancel = 0;
            // The cast to UInt32 truncates toward zero. With a speed base of 3000.0, the limit is
            // 750. With 3001.0, 3001/4 = 750.25 truncates to 750, so 751 is rejected.
            UInt32 uiRatedSpeed = (UInt32)(m_fMotorSpeedBase / 4.0f);

            string m_strLockMinSpeed = textBox_LockMinSpeed.Text;

            try
            {
                // UInt16.Parse rejects a minus sign such as "-1" and values above 65535 by
                // throwing, and both cases reach the catch. Leading and trailing spaces are
                // allowed by the default number style.
                UInt16 bTemp = UInt16.Parse(m_strLockMinSpeed);
                bool bRetByte = (bTemp <= uiRatedSpeed);

                if (bRetByte == false)
                {
                    // The message embeds the computed limit, so the range the user sees matches
                    // the one the check applies.
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + uiRatedSpeed.ToString());
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + uiRatedSpeed.ToString());
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_LockMinSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed.ToString();
                }
                else
                {
                    textBox_LockMinSpeed.Text = FindResource("Cfg_PtLockMinSpeed").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an unsigned integer up to the full speed base rather than a quarter of it. For
        /// example, a base of 3000.7 truncates to 3000, so 3000 is accepted and 3001 is rejected.
        /// </summary>
        private void textBox_LockMaxSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int nCancel = 0;
            UInt32 uiFreeSpeed = (UInt32)(m_fMotorSpeedBase);

            string m_strLockMaxSpeed = textBox_LockMaxSpeed.Text;

            try
            {
                // The value is compared as UInt16 against a UInt32 limit. If the base exceeds
                // 65535, any parsable UInt16 passes, and larger text still fails inside the parse.
                UInt16 bTemp = UInt16.Parse(m_strLockMaxSpeed);
                bool bRetByte = (bTemp <= uiFreeSpeed);

                if (bRetByte == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + uiFreeSpeed.ToString());
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + uiFreeSpeed.ToString());
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    // The fallback reads the protect-config field wLocMaxSpeed when the flag is
                    // set, and otherwise the Cfg_PtLockMaxSpeed resource.
                    textBox_LockMaxSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed.ToString();
                }
                else
                {
                    textBox_LockMaxSpeed.Text = FindResource("Cfg_PtLockMaxSpeed").ToString();
                }
            }
        }


        /// <summary>
        /// Accepts a float between 0.0 and half the current base. The base fields are recalculated
        /// first, exactly as in the speed handlers.
        /// </summary>
        private void textBox_LPNorhCur_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int nCancel = 0;
            // The normal current limit is half the current base. For example, a base of 20.0 gives
            // 10.0. Values outside 0.0 to this limit are rejected.
            float m_fNormalCur = m_fMotorCurrentBase / 2.0f;

            string m_strLPNorhCur = textBox_LPNorhCur.Text;

            try
            {
                float fTemp = float.Parse(m_strLPNorhCur);
                // The upper bound is inclusive, so with a base of 20.0 the value 10.0 itself
                // passes. A negative value such as "-0.1" parses but fails the lower bound.
                bool bRetFloat = (fTemp >= (float)0.0) && (fTemp <= m_fNormalCur);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + m_fNormalCur.ToString());
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + m_fNormalCur.ToString());
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_LPNorhCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent.ToString();
                }
                else
                {
                    textBox_LPNorhCur.Text = FindResource("Cfg_PtLPNorhCurrent").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an unsigned integer up to one less than the truncated speed base. It then always
        /// passes the box's final text to UpdateUCGaugeMaxValue, whether that text was accepted as
        /// typed or restored as a fallback.
        /// </summary>
        private void textBox_LimitSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int nCancel = 0;
            // The float base is truncated to UInt16 and then decremented. For example, a base of
            // 3000.9 becomes 3000, then 2999, so 2999 is the largest accepted value.
            UInt16 m_fMaxRatedSpeed = (UInt16)(m_fMotorSpeedBase);
            m_fMaxRatedSpeed--;

            string m_strLimitSpeed = textBox_LimitSpeed.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strLimitSpeed);
                bool bRetFloat = (bTemp <= m_fMaxRatedSpeed);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + m_fMaxRatedSpeed.ToString());
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + m_fMaxRatedSpeed.ToString());
                nCancel = 1;
            }

            // Unlike the other handlers, this method continues past the restore block. The gauge
            // update after it sees the restored text when the input was rejected.
            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_LimitSpeed.Text = m_sMotorParamCfg.m_sExtendCfg.wLimitSpeed.ToString();
                }
                else
                {
                    textBox_LimitSpeed.Text = FindResource("Cfg_RunLimitSpeed").ToString();
                }
            }
            // update speed bar's max
            UpdateUCGaugeMaxValue(textBox_LimitSpeed.Text);
        }


        /// <summary>
        /// Accepts an integer from 0 to 31 for XON0. Its fallback comes from the target speed curve
        /// settings or from the Cfg_CurveCfgXON0Def resource.
        /// </summary>
        private void textBox_XON0_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strXON0 = textBox_XON0.Text;

            try
            {
                // The value is parsed as UInt16, so 65536 fails in the parse. Values from 32 up to
                // 65535 parse and then fail the range check; both paths show the same message.
                UInt16 bTemp = UInt16.Parse(m_strXON0);
                bool bRetFloat = (bTemp <= 31);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 31.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 31.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_XON0.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byXON0.ToString();
                }
                else
                {
                    textBox_XON0.Text = FindResource("Cfg_CurveCfgXON0Def").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an integer from 0 to 63 for XON. Its fallback is the curve field byX_ON or the
        /// Cfg_CurveCfgXONDef resource.
        /// </summary>
        private void textBox_XON_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strXON = textBox_XON.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strXON);
                bool bRetByte = (bTemp <= 63);

                if (bRetByte == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 63.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 63.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_XON.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byX_ON.ToString();
                }
                else
                {
                    textBox_XON.Text = FindResource("Cfg_CurveCfgXONDef").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an integer from 0 to 127 for YON. The Y25, Y50 and Y75 handlers below apply the
        /// same bound to their own curve fields and resources.
        /// </summary>
        private void textBox_YON_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strYON = textBox_YON.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strYON);
                bool bRetFloat = (bTemp <= 127);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_YON.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_ON.ToString();
                }
                else
                {
                    textBox_YON.Text = FindResource("Cfg_CurveCfgYONDef").ToString();
                }
            }
        }

        /// <summary>
        /// Same 0 to 127 check as YON, restoring from byY_25 or the Cfg_CurveCfgY25Def resource.
        /// For example, 128 is rejected and 127 is kept.
        /// </summary>
        private void textBox_Y25_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strY25 = textBox_Y25.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strY25);
                bool bRetFloat = (bTemp <= 127);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_Y25.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_25.ToString();
                }
                else
                {
                    textBox_Y25.Text = FindResource("Cfg_CurveCfgY25Def").ToString();
                }
            }
        }

        /// <summary>
        /// Same 0 to 127 check, restoring from byY_50 or the Cfg_CurveCfgY50Def resource when the
        /// entry is rejected.
        /// </summary>
        private void textBox_Y50_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strY50 = textBox_Y50.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strY50);
                bool bRetFloat = (bTemp <= 127);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_Y50.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_50.ToString();
                }
                else
                {
                    textBox_Y50.Text = FindResource("Cfg_CurveCfgY50Def").ToString();
                }
            }
        }

        /// <summary>
        /// Same 0 to 127 check, restoring from byY_75 or the Cfg_CurveCfgY75Def resource when the
        /// entry is rejected.
        /// </summary>
        private void textBox_Y75_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strY75 = textBox_Y75.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strY75);
                bool bRetFloat = (bTemp <= 127);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 127.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_Y75.Text = m_sMotorParamCfg.m_sTargetSpdCurve.byY_75.ToString();
                }
                else
                {
                    textBox_Y75.Text = FindResource("Cfg_CurveCfgY75Def").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an integer from 0 to 63 for WOutMax. The fallback comes from the run
        /// configuration field byWoutMax rather than the curve settings.
        /// </summary>
        private void textBox_WOutMax_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strWOutMax = textBox_WOutMax.Text;

            try
            {
                UInt16 bTemp = UInt16.Parse(m_strWOutMax);
                bool bRetFloat = (bTemp <= 63);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 63.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 63.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_WOutMax.Text = m_sMotorParamCfg.m_sRunCfg.byWoutMax.ToString();
                }
                else
                {
                    textBox_WOutMax.Text = FindResource("Cfg_RunWoutMaxDef").ToString();
                }
            }
        }

        /// <summary>
        /// Accepts an integer from 0 to 100 for SpdCtrl. The fallback comes from the user status
        /// settings or from the Cfg_UserCfgSpdCtrlDef resource.
        /// </summary>
        private void textBox_SpdCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
            int nCancel = 0;

            string m_strSpdCtrl = textBox_SpdCtrl.Text;

            try
            {
                // byte.Parse throws for 256 or more, so "300" reaches the catch while "150" parses
                // and fails the range check. Both cases show the same 0 to 100 message.
                byte bTemp = byte.Parse(m_strSpdCtrl);
                bool bRetFloat = (bTemp <= 100);

                if (bRetFloat == false)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                    nCancel = 1;
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                nCancel = 1;
            }

            bool bret = (nCancel == 0);

            if (!bret)
            {
                bret = m_byIsLoadDefault == 1;
                if (bret)
                {
                    textBox_SpdCtrl.Text = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl.ToString();
                }
                else
                {
                    textBox_SpdCtrl.Text = FindResource("Cfg_UserCfgSpdCtrlDef").ToString();
                }
            }
        }
        
        /// <summary>
        /// The mouse-down handler for the speed gauge has an empty body, so a click on the gauge
        /// changes nothing in this class.
        /// </summary>
        private void cc_SpeedGauge_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }

    }
}
