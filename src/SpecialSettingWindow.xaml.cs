/*
 * Lets the user view and edit 18 byte-sized special register settings, and read registers and
 * efuse data back through the application's main window. When the window loads, each combo box is
 * filled with option labels looked up from resources. Its selected index is then set from the
 * matching field of m_sSpecialParamCfg, so a stored value is exactly the position of the chosen
 * option; the check box maps its field to 1 or 0. The selection and click handlers write each
 * change straight back into that same object, and Reset refills the boxes with default positions.
 * OK copies the screen state once more, raises PassValuesEvent with a separate copy of the
 * settings and closes. m_sSpecialParamCfg must be assigned before the window loads, and the
 * application's main window must be a MainWindow, because the constructor casts it and the read
 * buttons call into it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace IxbeZo
{
    /// <summary>
    /// SpecialSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialSettingWindow : Window
    {
        /// <summary>
        /// Signature of PassValuesEvent; its args carry the settings confirmed with OK.
        /// </summary>
        public delegate void PassValuesHandler(object sender, PassValuesEventArgs e);
        /// <summary>
        /// Raised only from btn_OK_Click and invoked without a null check, so the opener must
        /// subscribe before the user can press OK.
        /// </summary>
        public event PassValuesHandler PassValuesEvent;

        private DateTime dtBeginTime;
        private DateTime dtEndTime;

        public SpecialSettingWindow()
        {
            // Must come first because it creates the named controls that every other method here
            // touches.
            InitializeComponent();
            InitUserControl();
            // The cast throws InvalidCastException if the application's main window is of another
            // type; when it succeeds, all register and efuse actions below go through this
            // instance.
            mainWindow = ((MainWindow)(App.Current.MainWindow));
        }

        int InitUserControl()
        {
            return 0;
        }

        
        // Load UI while running window.
        int LoadUserConfigUI()
        {
            // Runs from Window_Loaded. Each box gets its options in a fixed order, so
            // SelectedIndex equals the stored field value: byOcpSel = 2 selects the third option,
            // Cfg_UserOcpCkSel2. Items are appended rather than replaced, so the boxes must be
            // empty when this runs.
            int i;

            // Load Ocp_sel configuration
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel0"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel1"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel2"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel3"));
            // Ocp_sel is the only setting with four options, so its field ranges from 0 to 3; the
            // other fifteen settings shown in two-option boxes take 0 or 1.
            comboBox_OcpSel.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpSel;

            // Slp_Dis
            comboBox_SlpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_SlpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_SlpDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.bySlpDis;

            // Ovp_sel
            comboBox_OvpSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OvpSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OvpSel.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpSel;

            // Tsd_sel
            comboBox_TsdSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_TsdSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_TsdSel.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdSel;

            // Dz_set
            comboBox_DzSet.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_DzSet.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_DzSet.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byDzSet;

            // Dpm_dis
            comboBox_DpmDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_DpmDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_DpmDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byDpmDis;

            // Ovp_dis
            comboBox_OvpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OvpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OvpDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpDis;

            // Ocp_dis
            comboBox_OcpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OcpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OcpDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpDis;

            // Tsd_dis
            comboBox_Tsd_Dis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_Tsd_Dis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_Tsd_Dis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis;

            // Boot Mode
            comboBox_BootMod.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_BootMod.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_BootMod.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byBootMod;

            // Uvlo Disable
            comboBox_UvloDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_UvloDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_UvloDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byUvloDis;

            // Rsd Brake Enable
            comboBox_RsdBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RsdBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            // The RsdBrakeEn box is bound to the field byIsdBrakeEn; the names differ, so trace
            // this setting by the field name.
            comboBox_RsdBrakeEn.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdBrakeEn;

            // Idle Brake Enable
            comboBox_IdleBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_IdleBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_IdleBrakeEn.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byIdleBrakeEn;

            // Ts Min
            comboBox_TsMin.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_TsMin.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_TsMin.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byTSMin;

            // Rvs Align Enable
            comboBox_RvsAlignEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RvsAlignEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_RvsAlignEn.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsAlignEn;    

            // Rvs Current Enable
            comboBox_RvsCurSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RvsCurSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            // The RvsCurSel box is bound to byRvsCutSel. In the check-box step after it, only a
            // byNewSingle of exactly 1 checks the box; 0 or any other value leaves it unchecked.
            comboBox_RvsCurSel.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsCutSel;
            
            // New Single Mode
            if (1 == m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle)
                checkBox_SmpMode.IsChecked = true;
            else
                checkBox_SmpMode.IsChecked = false;

            // Digtst
            for (i = 0; i < 16; i++)
            {
                // The items are the strings "0" to "15" in order, so an item's index is the same
                // number it shows: picking "9" means index 9 and byDigTst = 9.
                comboBox_DigTest.Items.Add(i.ToString());
            }
            comboBox_DigTest.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byDigTst;
            
            return 0;
        }

        /// <summary>
        /// Used only by Reset, after ClearUIContent has emptied the boxes. It adds the same options
        /// as LoadUserConfigUI but selects fixed defaults instead of reading m_sSpecialParamCfg.
        /// </summary>
        void LoadDefaultUI()
        {
            // Load Ocp_sel configuration
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel0"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel1"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel2"));
            comboBox_OcpSel.Items.Add(this.FindResource("Cfg_UserOcpCkSel3"));
            comboBox_OcpSel.SelectedIndex = 0;

            // Slp_Dis
            comboBox_SlpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_SlpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_SlpDis.SelectedIndex = 0;

            // Ovp_sel
            comboBox_OvpSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OvpSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OvpSel.SelectedIndex = 0;

            // Tsd_sel
            comboBox_TsdSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_TsdSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_TsdSel.SelectedIndex = 0;

            // Dz_set
            comboBox_DzSet.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_DzSet.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_DzSet.SelectedIndex = 0;

            // Dpm_dis
            comboBox_DpmDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_DpmDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_DpmDis.SelectedIndex = 0;

            // Ovp_dis
            comboBox_OvpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OvpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OvpDis.SelectedIndex = 0;

            // Ocp_dis
            comboBox_OcpDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_OcpDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_OcpDis.SelectedIndex = 0;

            // Tsd_dis
            comboBox_Tsd_Dis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_Tsd_Dis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_Tsd_Dis.SelectedIndex = 0;

            // Boot Mode
            comboBox_BootMod.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_BootMod.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_BootMod.SelectedIndex = 0;

            // Uvlo Disable
            comboBox_UvloDis.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_UvloDis.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_UvloDis.SelectedIndex = 0;

            // Rsd Brake Enable
            comboBox_RsdBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RsdBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            // Rsd brake is the one box whose default is index 1 rather than 0.
            comboBox_RsdBrakeEn.SelectedIndex = 1;

            // Idle Brake Enable
            comboBox_IdleBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_IdleBrakeEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_IdleBrakeEn.SelectedIndex = 0;

            // Ts Min
            comboBox_TsMin.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_TsMin.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_TsMin.SelectedIndex = 0;

            // Rvs Align Enable
            comboBox_RvsAlignEn.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RvsAlignEn.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_RvsAlignEn.SelectedIndex = 0;

            // Rvs Current Enable
            comboBox_RvsCurSel.Items.Add(this.FindResource("Cfg_UserEnable0"));
            comboBox_RvsCurSel.Items.Add(this.FindResource("Cfg_UserEnable1"));
            comboBox_RvsCurSel.SelectedIndex = 0;

            // Default single null
            bool bIsChecked = false;
            // Setting IsChecked from code does not raise Click, so byNewSingle is not changed
            // here; btn_OK_Click picks up the unchecked state through UpdateUIDataToParam.
            checkBox_SmpMode.IsChecked = bIsChecked;

            // Digtst
            for (int i = 0; i < 16; i++)
            {
                comboBox_DigTest.Items.Add(i.ToString());
            }
            comboBox_DigTest.SelectedIndex = 0;

        }

        /// <summary>
        /// The settings object this window reads when it loads and writes into. The handlers assign
        /// fields through this property, which compiles only if ParamStructureDef is a reference
        /// type. Edits therefore land in the assigned instance as soon as a choice changes, even if
        /// the window is later closed without OK.
        /// </summary>
        public ParamStructureDef m_sSpecialParamCfg { get; set; }
        
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Re-reading every control first makes the object match the screen even where no
            // handler ran, such as the check box after Reset.
            UpdateUIDataToParam();

            // A new S_SpecialRegCfg is filled field by field, so the event carries its own copy of
            // all 18 values and not the object this window keeps editing.
            PassValuesEventArgs args = new PassValuesEventArgs(
                new ParamStructureDef.S_SpecialRegCfg 
                {
                    byOcpSel = m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpSel, 
                    bySlpDis = m_sSpecialParamCfg.m_eSpecialRegCfg.bySlpDis, 
                    byOvpSel = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpSel,
                    byTsdSel = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdSel,
                    byDzSet = m_sSpecialParamCfg.m_eSpecialRegCfg.byDzSet,
                    byDpmDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byDpmDis,
                    byOvpDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpDis,
                    byOcpDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpDis,
                    byTsdDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis,
                    byBootMod = m_sSpecialParamCfg.m_eSpecialRegCfg.byBootMod,
                    byUvloDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byUvloDis,
                    byIsdBrakeEn = m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdBrakeEn,
                    byIdleBrakeEn = m_sSpecialParamCfg.m_eSpecialRegCfg.byIdleBrakeEn,
                    byTSMin = m_sSpecialParamCfg.m_eSpecialRegCfg.byTSMin,
                    byRvsAlignEn = m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsAlignEn,
                    byRvsCutSel = m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsCutSel,
                    byNewSingle = m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle,
                    byDigTst = m_sSpecialParamCfg.m_eSpecialRegCfg.byDigTst
                });

            // Subscribers run before Close, while this window and its controls are still open.
            PassValuesEvent(this, args);
            this.Close();       
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading waits for Loaded because m_sSpecialParamCfg, a settable property, can only
            // be assigned after the constructor has returned.
            LoadUserConfigUI();
        }
     
        private void btn_Reset_Click(object sender, RoutedEventArgs e)
        {
            // Clearing must come first because LoadDefaultUI appends options. Without it, each box
            // would list its options twice and the digit list would run from 0 to 15 twice.
            ClearUIContent();           
            LoadDefaultUI(); 
        }

        /// <summary>
        /// Empties all 17 combo boxes; the check box has no items and keeps its state. Always
        /// returns true.
        /// </summary>
        bool ClearUIContent()
        {
            comboBox_OcpSel.Items.Clear();
            comboBox_SlpDis.Items.Clear();
            comboBox_OvpSel.Items.Clear();
            comboBox_TsdSel.Items.Clear();
            comboBox_DzSet.Items.Clear();
            comboBox_DpmDis.Items.Clear();
            comboBox_OvpDis.Items.Clear();
            comboBox_OcpDis.Items.Clear();
            comboBox_Tsd_Dis.Items.Clear();
            comboBox_BootMod.Items.Clear();
            comboBox_UvloDis.Items.Clear();
            comboBox_RsdBrakeEn.Items.Clear();
            comboBox_IdleBrakeEn.Items.Clear();
            comboBox_TsMin.Items.Clear();
            comboBox_RvsAlignEn.Items.Clear();
            comboBox_RvsCurSel.Items.Clear();
            comboBox_DigTest.Items.Clear();

            return true;
        }

        /// <summary>
        /// The reverse of LoadUserConfigUI: copies the position of every combo box and the state of
        /// the check box into m_sSpecialParamCfg. It writes the same fields the per-control
        /// handlers write, and it is the one place that brings the whole object in line with the
        /// screen. Always returns 0.
        /// </summary>
        int UpdateUIDataToParam()
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpSel = (byte)comboBox_OcpSel.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.bySlpDis = (byte)comboBox_SlpDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpSel = (byte)comboBox_OvpSel.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdSel = (byte)comboBox_TsdSel.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDzSet = (byte)comboBox_DzSet.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDpmDis = (byte)comboBox_DpmDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpDis = (byte)comboBox_OvpDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpDis = (byte)comboBox_OcpDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis = (byte)comboBox_Tsd_Dis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byBootMod = (byte)comboBox_BootMod.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byUvloDis = (byte)comboBox_UvloDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdBrakeEn = (byte)comboBox_RsdBrakeEn.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byIdleBrakeEn = (byte)comboBox_IdleBrakeEn.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTSMin = (byte)comboBox_TsMin.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsAlignEn = (byte)comboBox_RvsAlignEn.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsCutSel = (byte)comboBox_RvsCurSel.SelectedIndex;

            // IsChecked is a nullable bool; comparing it with true makes an indeterminate (null)
            // state count as unchecked, so 0 is stored.
            if (true == checkBox_SmpMode.IsChecked) 
                m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle = 1;
            else
                m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle = 0;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDigTst = (byte)comboBox_DigTest.SelectedIndex;

            return 0;
        }

        //////////////// Uses the main window instance for reading registers.
        private void btn_ReadReg_Click(object sender, RoutedEventArgs e)
        {
            int iRetVal = 0;

            // The status text is fixed: 0% before the call, then 100% on success or 80% on
            // failure.
            label_RegStatus.Content = "Status2: 0%";
            // Read register page
            iRetVal = mainWindow.ReadRegister();
            // ReadRegister reports success with 0; any other return value is shown as a failure.
            if (0 == iRetVal)
            {
                label_RegStatus.Content = "Status2:100%...read register successfully";
            }
            else
            {
                label_RegStatus.Content = "Status2:80%...read register fail";
            }
        }

        /// <summary>
        /// Picks the path the efuse readback will be written to. A save dialog is used, so the user
        /// can name a file that does not exist yet.
        /// </summary>
        private void btn_OpenEfuse_Click(object sender, RoutedEventArgs e)
        {
            var windialog = new SaveFileDialog();
            {
                windialog.Filter = "Bin files(*.Bin,*.bin)|*.Bin;*bin";//设置Bin文件的格式
                windialog.FilterIndex = 1; //使用第一个Filter条件
                windialog.RestoreDirectory = true;//保存对话框是否记忆上次打开的目录
            }
            // ShowDialog returns a nullable bool. Only true, the user confirming, copies the path,
            // so Cancel leaves the text box unchanged.
            bool? saveOption = true;
            
            if (windialog.ShowDialog() == saveOption)
            {
                textBox_ReadEfuse.Text = windialog.FileName;
            }
        }

        /// <summary>
        /// Reads the efuse contents through the main window, writes them to the file named in the
        /// text box, then shows a 16-bit value taken from the main window.
        /// </summary>
        private void btn_ReadEfuse_Click(object sender, RoutedEventArgs e)
        {
            int iRetVal = 0;
            string efusebuf;

            // Check file name whether is empty
            efusebuf = textBox_ReadEfuse.Text;
            // Only an empty path is rejected here; any other text, including blanks, is passed on
            // to LogEfuse2Bin.
            if (0 == efusebuf.Length)
            {
                MessageBox.Show("file path is empty, please specify a bin file name to readback");
                return;
            }
            // The percentages are fixed labels that mark which step was reached; they are not
            // measured progress.
            label_EfuseStatus.Content = "Status1:20%...";
            // Readback efuse to memory
            iRetVal = mainWindow.HandleVerifyFlow();
            // HandleVerifyFlow must return 0 before anything is logged. On any other result the
            // handler stops and LogEfuse2Bin is never called.
            if (0 != iRetVal)
            {
                label_EfuseStatus.Content = "Status1:30%...Read efuse fail";
                return;
            }
            label_EfuseStatus.Content = "Status1:60%...";
            // Receives only the chosen path and, like the other main window calls here, returns 0
            // on success.
            iRetVal = mainWindow.LogEfuse2Bin(efusebuf);
            if (0 != iRetVal)
            {
                label_EfuseStatus.Content = "Status1:70%...Log efuse fail";
                return;
            }
            label_EfuseStatus.Content = "Status1:80%...";
            // X4 formats m_wTgtSrcVal as at least four uppercase hex digits, so 42 is shown as
            // 0x002A.
            label_readEfuseAdmin.Content = string.Format("0x{0:X4}", mainWindow.m_wTgtSrcVal);
            label_EfuseStatus.Content = "Status1:100%.Read efuse successfully";
        }

        //////////////// Main window instance.
        MainWindow _mainWindow;
        /// <summary>
        /// The constructor fills this from the application's main window; the public setter lets a
        /// caller supply a different MainWindow afterwards.
        /// </summary>
        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            set { _mainWindow = value; }
        }
        /// <summary>
        /// Does the same as btn_ReadReg_Click: it calls ReadRegister and shows 100% on a 0 result,
        /// otherwise 80%.
        /// </summary>
        private void btn_ReadReg_Click_1(object sender, RoutedEventArgs e)
        {
            int iRetVal = 0;

            label_RegStatus.Content = "Status2: 0%";
            iRetVal = mainWindow.ReadRegister();
            if (0 == iRetVal)
            {
                label_RegStatus.Content = "Status2:100%...read register successfully";
            }
            else
            {
                label_RegStatus.Content = "Status2:80%...read register fail";
            }
        }

        /// <summary>
        /// Each SelectionChanged handler below stores its box's new position in the matching field
        /// at once, so the object follows the screen while the window is open. WPF raises
        /// SelectionChanged for changes made from code as well as by the user, so setting
        /// SelectedIndex in the load methods also passes through these handlers.
        /// </summary>
        private void comboBox_OcpSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpSel = (byte)comboBox_OcpSel.SelectedIndex;
        }

        private void comboBox_SlpDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.bySlpDis = (byte)comboBox_SlpDis.SelectedIndex;
        }

        private void comboBox_OvpSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpSel = (byte)comboBox_OvpSel.SelectedIndex;
        }

        private void comboBox_TsdSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdSel = (byte)comboBox_TsdSel.SelectedIndex;
        }

        private void comboBox_DzSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDzSet = (byte)comboBox_DzSet.SelectedIndex;
        }

        private void comboBox_DpmDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDpmDis = (byte)comboBox_DpmDis.SelectedIndex;
        }

        private void comboBox_OvpDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOvpDis = (byte)comboBox_OvpDis.SelectedIndex;
        }

        private void comboBox_OcpDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOcpDis = (byte)comboBox_OcpDis.SelectedIndex;
        }

        private void comboBox_Tsd_Dis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis = (byte)comboBox_Tsd_Dis.SelectedIndex;
        }

        private void comboBox_BootMod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byBootMod = (byte)comboBox_BootMod.SelectedIndex;
        }

        private void comboBox_UvloDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byUvloDis = (byte)comboBox_UvloDis.SelectedIndex;
        }

        private void comboBox_RsdBrakeEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Writes byIsdBrakeEn; no field here is named after Rsd.
            m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdBrakeEn = (byte)comboBox_RsdBrakeEn.SelectedIndex;
        }

        private void comboBox_IdleBrakeEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byIdleBrakeEn = (byte)comboBox_IdleBrakeEn.SelectedIndex;
        }

        private void comboBox_TsMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTSMin = (byte)comboBox_TsMin.SelectedIndex;
        }

        private void comboBox_RvsAlignEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsAlignEn = (byte)comboBox_RvsAlignEn.SelectedIndex;
        }

        private void comboBox_RvsCurSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Writes byRvsCutSel, the field behind the RvsCurSel box.
            m_sSpecialParamCfg.m_eSpecialRegCfg.byRvsCutSel = (byte)comboBox_RvsCurSel.SelectedIndex;
        }

        /// <summary>
        /// Click is raised only for user clicks, so this keeps byNewSingle at 1 or 0 while the user
        /// toggles the box. A state set from code reaches the field through UpdateUIDataToParam
        /// instead.
        /// </summary>
        private void checkBox_SmpMode_Click(object sender, RoutedEventArgs e)
        {
            // New single mode configuration
            if (true == checkBox_SmpMode.IsChecked) 
                m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle = 1;
            else
                m_sSpecialParamCfg.m_eSpecialRegCfg.byNewSingle = 0;
        }

        private void comboBox_DigTest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index equals the digit shown in the box, so byDigTst ranges from 0 to 15.
            m_sSpecialParamCfg.m_eSpecialRegCfg.byDigTst = (byte)comboBox_DigTest.SelectedIndex;
        }
    }
}
