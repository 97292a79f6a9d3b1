/*
 * Declares the constants and instance fields shared across the partial MainWindow class: CRC
 * parameters, Windows device-change message codes, motor control mode codes and limits, UI timers
 * and animations, pass/fail counters, file paths and hardware scaling values. The only code here
 * is the field initializers and the imported OutputDebugString entry point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media.Animation;

namespace IxbeZo
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Public constants are copied into any code that reads them when that code is compiled, so
        /// changing a value means rebuilding every place that uses it.
        /// </summary>
        public const int ONOFF_SIMULATE_MOTOR = 1 ;

        /// <summary>
        /// Together with 0x1021, the CCITT CRC-16 polynomial; starting the register at all ones
        /// means leading zero bytes still change the checksum.
        /// </summary>
        public const ushort CRC_SEED = 0xFFFF;
        public const ushort POLY16 = 0x1021;

        public const Int32 MAX_OFFSET_CNT = 3;     // Max Re-Calibration Retry Cnt     */

        /// <summary> /* Device Change Message ID. */ </summary>
        public const int WM_DEVICE_CHANGE = 0x0219; // 537

        /// <summary> /* Message Flag: Device Insert or Remove. */ </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>
        /// These are the standard wParam values Windows sends with WM_DEVICECHANGE for device
        /// arrival and for completed removal, so they must keep these exact values.
        /// </summary>
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        #region PWM Define
        /// <summary>
        /// 25000 fits in a ushort, whose limit is 65535.
        /// </summary>
        private const ushort cst_wSampleFreq = 25000;   // sample frequency = 25Khz    */
        private const float cst_fDOUTMAX = 0.051f;                // 1 - (cst_PWM_DTRCNT_END * 2) / cst_2PI   */

        private const byte METHOD_PLL = 0;
        private const byte METHOD_SMO = 1;

        private const byte cst_Disable = 0;
        private const byte cst_Enable = 1;

        private const byte Voltage_LOOP = 0;
        private const byte Current_LOOP = 1;
        private const byte Speed_LOOP = 2;
        private const byte Wind_LOOP = 3;

        private const byte SpdCtrlM_Anolog = 0;
        private const byte SpdCtrlM_DIGITAL = 1;
        private const byte SpdCtrlM_I2C = 2;
        private const byte SpdCtrlM_CLOCK = 3;
        #endregion

        public const ushort MAX_SPEED_CNT = 5;
        public const ushort MAX_SPEED_PWM_CNT = 6;
        public const ushort MAX_VOL_CNT = 5;

        public BackgroundWorker bw;

        /// <summary>
        /// Math.PI is summed in double and then narrowed to float, giving about 6.2831855f.
        /// </summary>
        private const float cst_2PI = (float)(Math.PI + Math.PI);

        private Storyboard myStoryboard;
        private Storyboard myStaustStoryboard;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread that created it. Tick handlers
        /// can therefore touch UI elements directly, but they block the UI while they run.
        /// </summary>
        private DispatcherTimer timer;

        private DispatcherTimer Downloadtimer;
        private DispatcherTimer OnTimer;
        private DispatcherTimer OffTimer;
        private DispatcherTimer OnOffTimer;
        private DispatcherTimer readTimer;

        private DateTime dtBeginTime;
        private DateTime dtEndTime;

        private DateTime dtBeginOnTestTime;
        private DateTime dtInitTime;            // 开完UART的时间
        private DateTime dtFinalTime;            // verify/burn结束的时间

        private ushort m_wHubIndex;
        private ushort m_wPortIndex;
        private uint m_dwOkFailFlag;

        public string FOLDER_ICON;
        public string TAG_ICON;
        public string EDITABLE_ICON;


        private float m_fMotorSpeedBase;
        private float m_fMotorVoltageBase;
        private float m_fMotorCurrentBase;

        /// <summary>
        /// Ellipse Stop Flag 
        /// </summary>
        private byte m_byFlagEllipseStopCnt = 0;

        /// <summary>
        ///  是否需要加载默认参数
        /// </summary>
        private byte m_byIsLoadDefault;

        /// <summary>
        /// 显示转动仪表盘的线程
        /// </summary>
        private Thread timeThread;

        /// <summary>
        /// 操作仪表盘的单片机指针
        /// </summary>
        private UCGauge m_ucGauge;

        #region Global Data

        public int m_i32TotalCnt;
        public int m_i32SuccCnt;
        public int m_i32FailCnt;

        #endregion

        DoubleAnimation da;
        DoubleAnimation daStatusLed;

        public int i32OptVal;
        public UInt16 m_wTgtSrcVal = 0;

        private string m_strWriteBinFile;
        private byte m_byWriteBufSrcMode;

        private string _strCurPath;
        private string m_strFilePath;
        private string m_strFailRemark;

        #region Button Variable
        private E_BtnOptType m_eBtnOptType;

        /// <summary>   /* Rsense, AmpGain. */ </summary>       
        private float m_fHW_RSHUNT;
        private float m_fHW_AMPGAIN;
        private float m_fHW_ADC_REF;
        #endregion
        /// <summary>
        /// Both objects are created by the field initializers, which run before the constructor
        /// body, so they are already set when that body starts.
        /// </summary>
        private ParamStructureDef m_paramStructureDef = new ParamStructureDef();
        private FileScriptParser commonConfigSetting = new FileScriptParser();



       
        /// <summary>
        /// Writes a string to the Windows debug output stream, where only an attached debugger or
        /// debug listener sees it. CharSet.Auto selects the Unicode entry point on current Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void OutputDebugString(string message);
    }
}
