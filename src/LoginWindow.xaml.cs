/*
 * Asks for a special password; when it matches the SpecialPassword app setting, it opens
 * SpecialSettingWindow modally on the main window's motor configuration. Special register values
 * that window passes back are copied into that configuration. The OK button and the Enter key both
 * run HandleOK, and Cancel closes the window without changes.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxbeZo
{
    /// <summary>
    /// Logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        MainWindow _mainWindow;

        public LoginWindow()
        {
            // The main window is read after InitializeComponent. The password box then gets
            // logical and keyboard focus with its text selected, so typing replaces it.
            InitializeComponent();
            this.mainWindow = ((MainWindow)Application.Current.MainWindow);
            FocusManager.SetFocusedElement(this, this.passwordBox_Super);
            this.passwordBox_Super.SelectAll();
            this.passwordBox_Super.Focus();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            HandleOK();
        }

        /// <summary>
        /// Returns 0 when the dialog was opened, 1 for a wrong password and 2 for empty input.
        /// </summary>
        private int HandleOK()
        {
            int nRetVal = 0;
            // The trimmed text is written back, so input of only spaces counts as empty and gets
            // code 2.
            passwordBox_Super.Password = passwordBox_Super.Password.Trim();
            // The password is a setting of the program's config file (App.config), not of the code.
            string password = ConfigurationManager.AppSettings["SpecialPassword"];
            SpecialSettingWindow fSpecialSettingWindow;
            if (passwordBox_Super.Password.Length > 0)
            {
                // If the setting is missing, password is null and no non-empty input matches, so
                // the error path runs.
                if (passwordBox_Super.Password == password)
                {
                    fSpecialSettingWindow = new SpecialSettingWindow();
                    fSpecialSettingWindow.m_sSpecialParamCfg = mainWindow.m_sMotorParamCfg;

                    // Subscribed before ShowDialog, so values the dialog sends while it is open
                    // reach ReceiveValues.
                    fSpecialSettingWindow.PassValuesEvent += new SpecialSettingWindow.PassValuesHandler(ReceiveValues);

                    // Hidden rather than closed while the dialog runs. ShowDialog blocks until the
                    // dialog closes, and only then does this window close.
                    this.Visibility = Visibility.Hidden;
                    fSpecialSettingWindow.ShowDialog();
                    this.Close();
                }

                else
                {
                    MessageBox.Show("Error password，please input correct password！");
                    // Clearing the box lets the next try start empty.
                    passwordBox_Super.Password = "";
                    nRetVal = 1;
                }
            }
            else
            {
                MessageBox.Show("The input string should not be empty！");
                nRetVal = 2;
            }
            return (nRetVal);
        }

        /// <summary>
        /// Copies 18 special register fields one by one into the main window's configuration; any
        /// field not listed here keeps its value.
        /// </summary>
        private void ReceiveValues(Object sender, PassValuesEventArgs e)
        {
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOcpSel = e.SpecialParamCfg.byOcpSel;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.bySlpDis = e.SpecialParamCfg.bySlpDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOvpSel = e.SpecialParamCfg.byOvpSel;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byTsdSel = e.SpecialParamCfg.byTsdSel;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byDzSet = e.SpecialParamCfg.byDzSet;
            
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byDpmDis= e.SpecialParamCfg.byDpmDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOvpDis = e.SpecialParamCfg.byOvpDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOcpDis= e.SpecialParamCfg.byOcpDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis= e.SpecialParamCfg.byTsdDis;

            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byBootMod = e.SpecialParamCfg.byBootMod;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byUvloDis = e.SpecialParamCfg.byUvloDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byIsdBrakeEn = e.SpecialParamCfg.byIsdBrakeEn;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byIdleBrakeEn = e.SpecialParamCfg.byIdleBrakeEn;
            
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byTSMin = e.SpecialParamCfg.byTSMin;            
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byRvsAlignEn = e.SpecialParamCfg.byRvsAlignEn;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byRvsCutSel= e.SpecialParamCfg.byRvsCutSel;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byNewSingle= e.SpecialParamCfg.byNewSingle;

            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byDigTst = e.SpecialParamCfg.byDigTst;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling HandleOK, so nothing is copied back.
            this.Close();
        }

        private void ShowModalDialog(bool bShow)
        {
        }

        public MainWindow mainWindow
        {
            get
            {
                return _mainWindow;
            }
            set
            {
                _mainWindow = value;
            }
        }

        private void passwordBox_Super_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)      //判断Enter是否按下
            {
                // Enter takes the same path as the OK button.
                HandleOK();
            }
        }
    }
}
