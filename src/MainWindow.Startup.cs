/*
 * Sets up the main motor-tuning window: its shared state, the constructor, the Loaded handler and
 * the navigation tree. The constructor builds the XAML controls, clears the eFuse buffers,
 * allocates the register arrays and creates the timers and a worker thread without starting them,
 * then enumerates devices. Window_Loaded runs after that. It fills the tree, picks a tab, loads
 * the saved or default configuration, resets the download page and creates the BackgroundWorker,
 * and only then marks the window initialized. Later tree selections go through ShowContent, which
 * maps a node's DisplayName to a tab index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

using System.Windows.Shapes;
using Microsoft.Win32;
using System.Xml;
using System.Data.SqlClient;
using System.Windows.Resources;


namespace IxbeZo
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private XmlDocument document = null;
        private List<string> arrDeviceSN = new List<string>();
        private List<string> arrPulloutDeviceSN = new List<string>();
        public List<CDevListItemData> m_DevList = new List<CDevListItemData>();
        private List<DllDebuggerAPI.S_DevMapInfo> arrPortMapInfo = new List<DllDebuggerAPI.S_DevMapInfo>();
        List<ParamStructureDef.S_OnOffTestRecordCfg> m_OnOffTestTotalList = new List<ParamStructureDef.S_OnOffTestRecordCfg>();
        private List<double> m_TimeList = new List<double>();
        private List<int> m_CountList = new List<int>();
        private List<float> m_fTableCurveXList = new List<float>();
        private List<float> m_fTableCurveYList = new List<float>();


        //EFuse信息 data
        public byte[] m_byEfuseArr = new byte[64];//0-567个比特
        /// <summary>
        /// Both 64-byte buffers start zeroed and are cleared again in the constructor.
        /// </summary>
        public byte[] m_byREfuseArr = new byte[64];//0-567个比特
        /// <summary>
        /// Holds one byte per eFuse bit, sized by DllDebuggerAPI.MAX_EFUSE_NUM. The write, read and
        /// admin-read arrays share that length.
        /// </summary>
        public byte[] m_byWEfuseBitArr = new byte[DllDebuggerAPI.MAX_EFUSE_NUM]; //Efuse bit值
        public byte[] m_byREfuseBitArr = new byte[DllDebuggerAPI.MAX_EFUSE_NUM]; //Efuse bit值
        public byte[] m_byAdminREfuseBitArr = new byte[DllDebuggerAPI.MAX_EFUSE_NUM]; //Efuse bit值

        /// <summary>
        /// Its address and value arrays stay null until the constructor sets the register count and
        /// allocates both arrays at DllDebuggerAPI.MAX_I2C_SEQ_NUM entries.
        /// </summary>
        DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();//起一个0x00地址开始,能够连续下载32个16bit值
        DllDebuggerAPI.S_PreReg sPreRReg = new DllDebuggerAPI.S_PreReg();//起一个0x00地址开始,能够连续读取32个16bit值

        /// <summary>
        /// The constructor allocates its address and value arrays but never assigns byRegisterNum,
        /// so the count keeps its default value.
        /// </summary>
        DllDebuggerAPI.S_PreReg sPreCcfgReg = new DllDebuggerAPI.S_PreReg();//配置参数时使用
        private double m_ChartStep = 0.0f;      //chart的x步进值

        private string m_srcFilePath = string.Empty;//openfiledialog里面的文件路径
        private bool m_isDgv1ValueChangedEn = true;
        /// <summary>
        /// Becomes true only at the end of Window_Loaded, after the configuration has been pushed
        /// to the UI and the BackgroundWorker exists.
        /// </summary>
        private bool m_isInitialized = false;
        private ParamStructureDef.S_OnOffTestRecordCfg m_OnOffTestRecordS = new ParamStructureDef.S_OnOffTestRecordCfg();
        private int m_Filter_y0 = 0;      //MainWindow窗口尚未打开之前,上一次所保存的x,y方向
        private bool m_isWindowClosing = false;   //判断MainWindow窗口是否被关闭

        /// <summary>
        /// treeView1_SelectedItemChanged sets these two blocks to the quoted Name of the previously
        /// and newly selected tree node.
        /// </summary>
        public TextBlock txtOldItem = new TextBlock();
        public TextBlock txtNewItem = new TextBlock();


        //数据类变量定义
        private byte m_byPreCtrlMode = 0x02;							// 上次的控制模式
        private int i32Test = 0;
        private byte m_byMotorStatus = 0;                               // 电机状态
        private byte m_byFaultStatus = 0;                               //电机故障状态

        /// <summary>
        /// The constructor resets this public speed value to 0, together with the motor and fault
        /// status bytes.
        /// </summary>
        public ushort m_wRunningSpeed = 0;                                // 电机转速的频率值
        private ushort m_wTheta = 0;                                    // 转子Theta值
        private ushort m_wOmega = 0;                                    // 转子电频率值(0.1HZ/lsb)
        private ushort m_wUDCVal = 0;                                   // 供电电压
        private ushort m_wWOUTVal = 0;                                  // 电机输出功率值
        private ushort m_wUQVal = 0;                                    // 电机Q轴电压值
        private ushort m_wUDVal = 0;                                    // 电机D轴电压值
        private ushort m_wIA_MaxVal = 0;                                // 电机A相最大电流值
        private ushort m_wIB_MaxVal = 0;                                // 电机B相最大电流值
        private ushort m_wIC_MaxVal = 0;                                // 电机C相最大电流值
        private ushort m_wIA_ARefVal = 0;                               // 电机A相平均电流值
        private ushort m_wIB_ARefVal = 0;                               // 电机B相平均电流值
        private ushort m_wIC_ARefVal = 0;                               // 电机C相平均电流值
        private ushort m_wEmfVal = 0;                                   // 反电势有效值
        private ushort m_wPwmReal = 0;                                  // PWM输出幅值占空比
        private ushort m_wIQFDBVal = 0;                                 // 输出电流幅值
        private ushort m_wTimArrVal = 0;
        private ushort m_wIPDPositionVal = 0;
        private ushort m_wSpdCtrl = 0;                                  // 速度指令
        private byte m_byDebugFlag = 0;

        //////自检测时使用的
        private bool m_bFinishedTest = false;
        private bool m_bCanceled = false;
        private ushort m_wDownloadFlag = 0;
        private UInt32 m_dwPassCnt = 0;
        private UInt32 m_dwFailCnt = 0;
        private UInt32 m_dwTotalCnt = 0;

        /// <summary>
        /// Built once with the window and kept in a field, so this same delegate instance stays
        /// reachable for the window's lifetime.
        /// </summary>
        private DllDebuggerAPI.PFN_GPL32DownloaderCallback pfnStatusCallback = new DllDebuggerAPI.PFN_GPL32DownloaderCallback(DllDebuggerAPI._DeviceStatusCallback);

        /// <summary>
        /// Set to 1 in the constructor, just before the timers are created and EnumDevice runs.
        /// </summary>
        private int i32DevChangeFlag = 0;
        private bool m_bFindDev = false;
        private ushort wTestIndex = 0;
        private ushort m_wFailRealCnt = 0;
        private byte m_byOldFaultVal = 0;
        private byte m_byFaultCnt = 0;

        private byte m_byCommunicationStatus = 0;

        private byte m_bySlaveId = 0;
        private ushort m_wMotorFlag = 0;
        private byte m_byTabIndex = 0;
        //记录Aln值
        private byte m_byPreRpdAlignSel = 0;

        private bool m_bStartFlag = true;
        private bool m_bStopFlag = false;//标志是否手动点击了停转按钮｜如果点击了 那么就算切换页面也是不继续启动的


        /// <summary>
        /// Wraps m_paramStructureDef. InitUIConfig assigns a new ParamStructureDef through this
        /// property before any configuration is loaded into it.
        /// </summary>
        public ParamStructureDef m_sMotorParamCfg
        {
            get
            {
                return m_paramStructureDef;
            }
            set
            {
                m_paramStructureDef = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
           
            // Must come first, because InitUserControl and the checkBox_EnNewOnOffTest read below
            // use controls that InitializeComponent creates.
            this.InitializeComponent();
            // Registers the SourceInitialized handler during construction. That event fires later,
            // when the window's native handle is created, so the handler must be attached before
            // the window is shown.
            InitControlEvent();
            int i = 0;
            
            for(i = 0; i < 64; i++)
            {
                m_byEfuseArr[i] = 0;
            }
            for (i = 0; i < 64; i++)
            {
                m_byREfuseArr[i] = 0;
            }
            // One loop can clear all three bit arrays because each is sized by MAX_EFUSE_NUM.
            for (i = 0; i < DllDebuggerAPI.MAX_EFUSE_NUM; i++) // Efuse共有1024bit
            {
                m_byWEfuseBitArr[i] = 0;
                m_byREfuseBitArr[i] = 0;
                m_byAdminREfuseBitArr[i] = 0;

            }
            m_fMotorSpeedBase = 0.0f;
            m_fMotorVoltageBase = 0.0f;
            m_fMotorCurrentBase = 0.0f;
            m_byIsLoadDefault = 0x0;

            // These paths are built from Environment.CurrentDirectory, the process working
            // directory, so they resolve only when the app starts in the folder that holds
            // UIConfigFile. ShowTreeView reads them in Window_Loaded, so they must be set here
            // first.
            TAG_ICON = Environment.CurrentDirectory + @"\UIConfigFile\Images\Icon\sample.ico";
            FOLDER_ICON = Environment.CurrentDirectory + @"\UIConfigFile\Images\Icon\ft.ico";
            EDITABLE_ICON = Environment.CurrentDirectory + @"\UIConfigFile\Images\Icon\favicon.ico";

            // Disables the device-dependent buttons, zeroes the counters and rebuilds the status
            // bar.
            InitUserControl();
            // The checkbox state from XAML decides which on/off test setup InitOnOffConfig
            // prepares. A null IsChecked counts as false.
            bool bIsOpenNewOnOffTest = checkBox_EnNewOnOffTest.IsChecked == true ? true : false;
            InitOnOffConfig(bIsOpenNewOnOffTest);

            m_dwOkFailFlag = 0x00;
            m_wHubIndex = 0;
            m_wPortIndex = 0;
            m_byMotorStatus = 0;
            m_byFaultStatus = 0;
            m_wRunningSpeed = 0;
            m_byFlagEllipseStopCnt = 0x5;

            ///初始化sPreReg变量
            sPreReg.byRegisterNum = 32;
            sPreReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sPreReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            sPreRReg.byRegisterNum = 32;
            sPreRReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sPreRReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            sPreCcfgReg.adwRegAdd = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];
            sPreCcfgReg.adwRegVal = new uint[DllDebuggerAPI.MAX_I2C_SEQ_NUM];

            // Creates the script parser before any timer or device enumeration can use
            // commonConfigSetting.
            commonConfigSetting = new FileScriptParser();
            i32DevChangeFlag = 1;

            // Nothing starts any of these timers here. A DispatcherTimer ticks only after Start,
            // and it runs its handler on the UI thread, so the 200 ms, 50 ms and 3 s handlers can
            // touch controls directly.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += new EventHandler(timer_Tick);

            Downloadtimer = new DispatcherTimer();
            Downloadtimer.Interval = TimeSpan.FromMilliseconds(50);
            Downloadtimer.Tick += new EventHandler(Downloadtimer_Tick);

            OnTimer = new DispatcherTimer();
            OnTimer.Interval = TimeSpan.FromSeconds(3);
            OnTimer.Tick += new EventHandler(timer_OnTick);
            OutputDebugString("begin on test..\r\n");

            ///针对On测试使用的线程
            timeThread = new Thread(new ThreadStart(DispatcherThread));//使用线程做On测试

            // OffTimer, OnOffTimer and readTimer get only a Tick handler here. Their Interval
            // stays at the default TimeSpan.Zero until some code sets it.
            OffTimer = new DispatcherTimer();
            OffTimer.Tick += timer_OffTick;

            OnOffTimer = new DispatcherTimer();
            OnOffTimer.Tick += OnOffTimer_Tick;

            readTimer = new DispatcherTimer();
            readTimer.Tick += readTimer_Tick;

            // Runs last, after the status callback delegate, the flags and all timers exist.
            EnumDevice();
        }

        /// <summary>
        /// 事件
        /// </summary>
        public void InitControlEvent()
        {
            // SourceInitialized is raised once, when the window's handle is created, which is
            // after the constructor and before Loaded.
            this.SourceInitialized += win_SourceInitialized;
        }

        /// <summary>
        /// 初始化statusBar1
        /// </summary>
        public void InitUserControl()
        {
            // The read, write, debug and stop buttons start disabled, since no device has been
            // confirmed yet.
            this.btnDebug.IsEnabled = false;
            this.btnStop.IsEnabled = false;
            this.btn_ReadID.IsEnabled = false;
            this.btn_WriteID.IsEnabled = false;

            m_i32TotalCnt = 0;
            m_i32SuccCnt = 0;
            m_i32FailCnt = 0;

            this.statusBar1.Items.Clear();

            TextBlock t1 = new TextBlock();
            t1.Text = "Device:";
            t1.Width = 50;
            this.statusBar1.Items.Add(t1);

            TextBlock t2 = new TextBlock();
            t2.Text = "Disconnected";
            t2.Width =  80;
            this.statusBar1.Items.Add(t2);

            TextBlock t3 = new TextBlock();
            t3.Text = "Elaps Time:";
            t3.Width = 80;
            this.statusBar1.Items.Add(t3);

            TextBlock t4 = new TextBlock();
            t4.Text = "00:00:00";
            t4.Width = 80;
            this.statusBar1.Items.Add(t4);

            // A 12-pixel gray circle serves as the initial status light, right-aligned in its
            // slot.
            Ellipse elp = new Ellipse();
            elp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            elp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            elp.Width = 12;
            elp.Height = 12;
            elp.Fill = System.Windows.Media.Brushes.Gray;
            this.statusBar1.Items.Add(elp);

            TextBlock t6 = new TextBlock();
            // The builder is given 30 characters of capacity, and GetMotorStatusByIndex fills it
            // with the text for status index 0. That matches the zero motor status the constructor
            // sets afterwards.
            StringBuilder sb = new StringBuilder();
            sb.Capacity = 30;
            GetMotorStatusByIndex(sb, 0);
            t6.Width = 80;
            t6.Text = sb.ToString();
            this.statusBar1.Items.Add(t6);

            TextBlock textLabel = new TextBlock();
            textLabel.Text = "All rights reserved.@2021 Selmerel Tech.";
            this.statusBar1.Items.Add(textLabel);
        }

        //tuning 和 下载 界面不同按钮显示 不同功能时,进行初始化 
        private bool InitDownloadPage()
        {
            // Resets the three counter boxes to "0" and unchecks writing mode. The value passed to
            // InitDownloadHShow is therefore always false, and .Value cannot throw because
            // IsChecked was just set.
            textBox_TotalCnt.Text = "0";
            textBox_PassedCnt.Text = "0";
            textBox_FailedCnt.Text = "0";
            checkBox_EnableWritingMode.IsChecked = false;
            InitDownloadHShow(checkBox_EnableWritingMode.IsChecked.Value);

            return true;
        }

        /// <summary>
        /// 切换tuning界面
        /// </summary>
        /// <returns></returns>
        private bool InitUIConfig()
        {
            // Replaces the parameter set with a fresh one, then tries the path saved in the
            // settings. A nonzero result from OpenSpecifyConfig means the load failed: the method
            // returns LoadDefaultConfig's result and skips UpdateUserConfigToUI. An empty saved
            // path goes straight to the defaults. Window_Loaded ignores the returned flag.
            Boolean iRet = true;
            int iRetval = 0;
            m_sMotorParamCfg = new ParamStructureDef();
            string strConfigPath = Properties.Settings.Default.CurrentConfig;
            if (strConfigPath.Length > 0)
            {
                iRetval = OpenSpecifyConfig(strConfigPath);
                if (iRetval != 0)
                {
                    iRet = LoadDefaultConfig();
                    return iRet;
                }

                UpdateUserConfigToUI();
            }
            else
            {
                iRet = LoadDefaultConfig();
            }

            return iRet;
        }

        /// <summary>
        /// Creates the gauge lazily on first use, with a maximum of UInt16.MaxValue (65535), and
        /// places it in cc_SpeedGauge. Every call then shows the given value.
        /// </summary>
        private void InitUCGauge(double currentValue)
        {
            if (m_ucGauge == null)
            {
                m_ucGauge = new UCGauge(UInt16.MaxValue);
                cc_SpeedGauge.Content = m_ucGauge;
            }

            m_ucGauge.SetValue(currentValue);
        }

        /// <summary>
        /// Parses the limit text. For example, "3000" gives a maximum of 3000, while "abc" or ""
        /// fail to parse and fall back to 65535. If no gauge exists yet, one is created with that
        /// maximum; otherwise only its maximum changes.
        /// </summary>
        private void UpdateUCGaugeMaxValue(string limitSpeed)
        {
            double curSpeed = 0;
            bool bConvertSucc = double.TryParse(limitSpeed, out curSpeed);
            if (!bConvertSucc) curSpeed = UInt16.MaxValue;

            if (m_ucGauge == null)
            {
                m_ucGauge = new UCGauge(curSpeed);
                cc_SpeedGauge.Content = m_ucGauge;
            }
            else m_ucGauge.SetMaxValue(curSpeed);
        }

        /// <summary>
        /// The tree is filled before ShowContent runs. With nothing selected yet, ShowContent shows
        /// tab 0. The configuration is loaded after the controls exist, and the worker is created
        /// last, so no background work can start before Loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowTreeView();
            ShowContent();

            InitUIConfig();
            InitDownloadPage();

            // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are
            // raised on the UI thread that started the worker. ReportProgress throws unless
            // WorkerReportsProgress is true, and CancelAsync throws unless
            // WorkerSupportsCancellation is true.
            bw = new System.ComponentModel.BackgroundWorker();
            bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
            bw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.CompleteWork);
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            
            m_isInitialized = true;
        }

        /// <summary>
        /// 清空窗口内容
        /// </summary>
        /// <returns></returns>
        private bool ClearUIContent()
        {
            // Empties the option lists of the combo boxes so they can be refilled without
            // duplicate entries. The method always returns true.
            comboBox_FanDaBeiShu.Items.Clear();
            comboBox_SMPMode.Items.Clear();
            comboBox_RPDAlign.Items.Clear();
            comboBox_ContrlMode.Items.Clear();
            comboBox_FaultRestoreTimes.Items.Clear();
            comboBox_SpdCtrlMD.Items.Clear();
            comboBox_StartClk.Items.Clear();
            comboBox_FocDebug12.Items.Clear();
            comboBox_FgDiv.Items.Clear();
            comboBox_FgMul.Items.Clear();

            comboBox_FgMul.Items.Clear();
            comboBox_SpeedVSet.Items.Clear();
            comboBox_FocDebug34.Items.Clear();

            return true;
        }

        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The 'as' casts yield null for anything that is not a PropertyNodeItem. The old-item
            // text changes only when there was a previous selection, while the new-item text
            // becomes '' when the selection is cleared.
            PropertyNodeItem newValue = e.NewValue as PropertyNodeItem;
            PropertyNodeItem oldValue = e.OldValue as PropertyNodeItem;
            if (oldValue != null) txtOldItem.Text = string.Format("'{0}'", oldValue == null ? string.Empty : oldValue.Name);
            txtNewItem.Text = string.Format("'{0}'", newValue == null ? string.Empty : newValue.Name);

            ShowContent();
        }

        private void ShowContent()
        {
            // With no selection, tab 0 is shown. Otherwise both folder and child names pick a tab.
            // For example, "RSD" selects tab 1 and "CurveCfg" selects tab 2. "Download", and any
            // name not listed, falls through to tab 5.
            PropertyNodeItem newValue = (PropertyNodeItem)treeView1.SelectedItem;
            if (newValue == null)
            {
                tabControl1.SelectedIndex = 0;
                return;
            }
            if (newValue.DisplayName == "Setting1" || newValue.DisplayName == "Run" || newValue.DisplayName == "Startup" || newValue.DisplayName == "FOC Parameter" || newValue.DisplayName == "Motor & Hardware")
            {
                tabControl1.SelectedIndex = 0;
                groupBox_mortorHwParam.Header.ToString();
            }
            else if (newValue.DisplayName == "Setting2" || newValue.DisplayName == "Others" || newValue.DisplayName == "Protection" || newValue.DisplayName == "RSD" || newValue.DisplayName == "RPD & Align")
            {
                tabControl1.SelectedIndex = 1;
            }
            else if (newValue.DisplayName == "Setting3" || newValue.DisplayName == "ExtendParamCfg" || newValue.DisplayName == "CurveCfg")
            {
                tabControl1.SelectedIndex = 2;
            }
            else if (newValue.DisplayName == "Display")
            {
                tabControl1.SelectedIndex = 3;
            }
            else if (newValue.DisplayName == "OnOff")
            {
                tabControl1.SelectedIndex = 4;
            }
            else 
            {
                tabControl1.SelectedIndex = 5;
            }
        }

        /// <summary>
        /// Expands every node whose container already exists, recursing from the tree itself.
        /// </summary>
        public static void ExpandAll(TreeView treeView)
        {
            ExpandInternal(treeView);
        }

        private static void ExpandInternal(ItemsControl targetItemContainer)
        {
            // Stops at controls with no ItemsSource, so it only walks trees built by binding, as
            // ShowTreeView does.
            if (targetItemContainer == null || targetItemContainer.ItemsSource == null)
                return;

            foreach (var item in targetItemContainer.ItemsSource)
            {
                // A null container means WPF has not generated a TreeViewItem for that data item,
                // so it is skipped and its children are not reached.
                var currentContainer = targetItemContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (currentContainer == null)
                    continue;

                currentContainer.IsExpanded = true;
                // After a node is expanded, UpdateLayout forces its child containers to be
                // generated, so the recursive call can find them.
                if (currentContainer.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    currentContainer.UpdateLayout();
                }
                ExpandInternal(currentContainer);
            }
        }

        private void ShowTreeView()
        {
            // Builds six top-level nodes: three folders with four, four and two children, plus
            // three leaves. Each DisplayName must match a string tested in ShowContent, or the
            // node falls through to tab 5. Name holds the description that is copied into
            // txtNewItem.
            List<PropertyNodeItem> list = new List<PropertyNodeItem>();

            #region Setting1
            PropertyNodeItem root = new PropertyNodeItem
            {
                DisplayName = "Setting1",
                Name = "This is the setting of basic parameters",
                Icon = FOLDER_ICON
            };
            PropertyNodeItem subItem = new PropertyNodeItem
            {
                DisplayName = "Motor & Hardware",
                Name = "It is the config of motor parameters.",
                Icon = TAG_ICON
            };
            root.Children.Add(subItem);

            PropertyNodeItem subItem1 = new PropertyNodeItem
            {
                DisplayName = "FOC Parameter",
                Name = "It is the config of FOC parameters",
                Icon = TAG_ICON
            };
            root.Children.Add(subItem1);

            PropertyNodeItem subItem2 = new PropertyNodeItem
            {
                DisplayName = "Startup",
                Name = "It is the config of start current",
                Icon = TAG_ICON
            };
            root.Children.Add(subItem2);

            PropertyNodeItem subItem3 = new PropertyNodeItem
            {
                DisplayName = "Run",
                Name = "It is the config of running",
                Icon = TAG_ICON
            };
            root.Children.Add(subItem3);
            list.Add(root);
            #endregion

            #region Setting2
            PropertyNodeItem root1 = new PropertyNodeItem
            {
                DisplayName = "Setting2",
                Name = "This is the setting of advanced parameters",
                Icon = FOLDER_ICON
            };
            PropertyNodeItem subItem4 = new PropertyNodeItem
            {
                DisplayName = "RPD & Align",
                Name = "It is the config of align",
                Icon = TAG_ICON
            };
            root1.Children.Add(subItem4);

            PropertyNodeItem subItem5 = new PropertyNodeItem
            {
                DisplayName = "RSD",
                Name = "It is the config of Wind parameter",
                Icon = TAG_ICON
            };
            root1.Children.Add(subItem5);

            PropertyNodeItem subItem6 = new PropertyNodeItem
            {
                DisplayName = "Protection",
                Name = "It is the config of protection parameters",
                Icon = TAG_ICON
            };
            root1.Children.Add(subItem6);

            PropertyNodeItem subItem7 = new PropertyNodeItem
            {
                DisplayName = "Others",
                Name = "It is the config of others control info",
                Icon = TAG_ICON
            };
            root1.Children.Add(subItem7);
            list.Add(root1);
            #endregion

            #region Setting3
            PropertyNodeItem root2 = new PropertyNodeItem
            {
                DisplayName = "Setting3",
                Name = "This is the setting of extend & curve parameters",
                Icon = FOLDER_ICON
            };
            PropertyNodeItem subItem8 = new PropertyNodeItem
            {
                DisplayName = "ExtendParamCfg",
                Name = "It is the config of some extend parameters",
                Icon = TAG_ICON
            };
            root2.Children.Add(subItem8);
            PropertyNodeItem subItem9 = new PropertyNodeItem
            {
                DisplayName = "CurveCfg",
                Name = "It is the config of curve parameter",
                Icon = TAG_ICON
            };
            root2.Children.Add(subItem9);
            list.Add(root2);

            #endregion



            // Display, OnOff and Download have no children. Selecting them shows tabs 3, 4 and the
            // fallback tab 5.
            PropertyNodeItem root4 = new PropertyNodeItem();
            root4.DisplayName = "Display";
            root4.Name = "It shows motor status";
            root4.Icon = FOLDER_ICON;
            list.Add(root4);

            PropertyNodeItem root6 = new PropertyNodeItem();
            root6.DisplayName = "OnOff";
            root6.Name = "It shows how to test motor performance";
            root6.Icon = FOLDER_ICON;
            list.Add(root6);

            PropertyNodeItem root7 = new PropertyNodeItem();
            root7.DisplayName = "Download";
            root7.Name = "It shows how to download and verify efuse";
            root7.Icon = FOLDER_ICON;
            list.Add(root7);


            // A plain List raises no change notifications, so nodes added to it after this
            // assignment would not appear unless ItemsSource is set again.
            treeView1.ItemsSource = list;
        }
    }


}
