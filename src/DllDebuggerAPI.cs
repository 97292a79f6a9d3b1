/*
 * Declares the interop surface of the native FTechUsbWrapperDllU.dll: its exported functions, the
 * structs and enums they exchange, and a static callback for downloader events. The structs use
 * sequential layout with Unicode strings, so their field order and fixed sizes form the binary
 * contract with the DLL. _DeviceStatusCallback decodes each event by its parameter type into a
 * CBCODE value and a motor status. It stores step counts, status text and device status in static
 * fields that other code can read. An instance holds the callback delegate in a field and keeps a
 * reference to the application's main window.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;
using System.Security.Principal;

namespace IxbeZo
{
    class DllDebuggerAPI
    {
        /// <summary>
        /// Type tag the DLL puts in eParamType. The values run 0 to 9 in this order, so the order
        /// must match the native side; _DeviceStatusCallback turns each one into a CBCODE value.
        /// </summary>
        public enum E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE : int
        {
         eGPL32_DOWNLOADER_CALLBACK_DEVICE_PLUGGED = 0,
          eGPL32_DOWNLOADER_CALLBACK_DEVICE_UNPLUGGED,
          eGPL32_DOWNLOADER_CALLBACK_BEGIN_TASK,
          eGPL32_DOWNLOADER_CALLBACK_DONE_TASK_STEP,
          eGPL32_DOWNLOADER_CALLBACK_END_TASK,
          eGPL32_DOWNLOADER_CALLBACK_TEXT_CHANGED,
          eGPL32_DOWNLOADER_CALLBACK_WRITE_CODE_FILE,
          eGPL32_DOWNLOADER_CALLBACK_SET_PROGRESS_MAX_POS,
          eGPL32_DOWNLOADER_CALLBACK_SET_PROGRESS_POS,
          eGPL32_DOWNLOADER_CALLBACK_SEND_TRACK_INFO
        };

        /// <summary>
        /// Event codes chosen by _DeviceStatusCallback. The numbers skip 7 and 10 to 15, and the
        /// plugged and unplugged events map to 1 and 2 although their parameter types are 0 and 1.
        /// </summary>
        public const int CBCODE_DEVICEPLUGED = 1;  // device was plugged in
        public const int CBCODE_DEVICEPULLOUTED = 2;  // device was pulled out 
        public const int CBCODE_BEGINTASK = 3;     // begin declarous step task
        public const int CBCODE_DOTASK = 4;        // every step this callback would be called
        public const int CBCODE_ENDTASK = 5;		 // end of every step task
        public const int CBCODE_STATUSTXTCHANGED = 6;      // status string of Automate->Release changed
        public const int CBCODE_BEGINSUBTASK = 8;	// begin of sub task such downloading firmware
        public const int CBCODE_DOSUBTASK = 9;		 // during sub task
        public const int CBCODE_WRITECODEFILE = 16;	// begin of writing dump_file
        public const int CBCODE_RESETTYPE = 17;		// ret of read reset type, 0x10 -- 72KR3B, 0x11 -- 16xr2 other -- unknow
        public const int CBCODE_SENDTRACKINFO = 18;  // send track info 

        /// <summary>
        /// Motor states numbered 0 to 9. The callback stores RUN (4) when a task begins, ISD (2)
        /// after each step and START (3) when the task ends, each as a uint in _dwDevStatus.
        /// </summary>
        public enum E_GPL32_MORTO_STATUS_TYPE : int
        {
            eFT8213_MOTOR_STATUS_IDLE,
            eFT8213_MOTOR_STATUS_INITIAL,  
            eFT8213_MOTOR_STATUS_ISD,       
            eFT8213_MOTOR_STATUS_START,
            eFT8213_MOTOR_STATUS_RUN,
            eFT8213_MOTOR_STATUS_BRAKE,
            eFT8213_MOTOR_STATUS_ALIGN,
            eFT8213_MOTOR_STATUS_FAULT,
            eFT8213_MOTOR_STATUS_SLEEP,
            eFT8213_MOTOR_STATUS_IPD
        };

        public const int MAX_EFUSE_NUM = 1024;
        public const int MAX_REG_NUM = 384;
        /// <summary>
        /// Sizes the arrays handed in S_PreReg, which must hold exactly MAX_REG_NUM elements.
        /// </summary>
        public const int MAX_I2C_SEQ_NUM = MAX_REG_NUM;

        /// <summary>
        /// The operation that DLL_GPLB32SetOptType selects (its first byte), numbered as the
        /// literal pairs of the verify flow use them: (1, 2) reads registers, (5, 5) the boot
        /// flash and (6, 5) the code flash.
        /// </summary>
        public enum enFT_GPLB32_CFG_RW : byte
        {
            enFT_GPLB32_CFG_READ = 1,
            enFT_GPLB32_CFG_WRITE = 2,
            enFT_GPLB32_CFG_ERASE = 3,
            enFT_GPLB32_CFG_BFLASH_READ = 5,
            enFT_GPLB32_CFG_CFLASH_READ = 6
        };

        /// <summary>
        /// The bus that DLL_GPLB32SetOptType selects (its second byte).
        /// </summary>
        public enum enFT_GPLB32_CMD : byte
        {
            enFT_GPLB32_BIIC_CMD = 2,
            enFT_GPLB32_LBIC_CMD = 5
        };
        public const int MAX_VALUE = 250;
        /// <summary>
        /// These are static so the static callback can write them without an instance.
        /// _sTotalStepCnt and _sCurrentStepCnt hold the task's step count and current step,
        /// _strTextChanged the latest status text, and _dwDevStatus a motor-status value.
        /// </summary>
        public static int _sTotalStepCnt;
        public static int _sCurrentStepCnt;
        public static string _strTextChanged;
        public static uint _dwDevStatus;
        /// <summary>
        /// Backing field of mainWindow, set by the constructor from Application.Current.MainWindow.
        /// </summary>
        MainWindow _mainWindow;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_UParam
        {
            public UInt32 dwParam;  // an integer for reading properly
            /// <summary>
            /// Marshaled inline as a 256-character UTF-16 buffer; a longer string is cut to 255
            /// characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ptszParam;  // string for holding file path
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_GPL32DownloaderCallbackParam
        {
            /// <summary>
            /// Sequential layout puts sParam first, then the 4-byte eParamType, then sStatusParam.
            /// The native struct must have the same order, or every field after a mismatch reads
            /// the wrong bytes.
            /// </summary>
            public S_UParam sParam;
            public E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE eParamType;
            public S_StatusParam sStatusParam;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_StatusParam
        {
            public byte byFlag;
            /// <summary>
            /// With default packing, one padding byte follows byFlag, so wCBCode starts at offset
            /// 2.
            /// </summary>
            public UInt16 wCBCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string ptszDevSN;
            /// <summary>
            /// Pointer-sized, so the struct's size differs between 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr hStatusReportWnd;
        }

        /*--------------------------------------------------------------------*/
             /*---------------- Common Fun For Debugger ---------------------------*/
          /*--------------------------------------------------------------------*/

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_DevMapInfo
        {
            /// <summary>
            /// In a marshaled struct, a bool becomes a 4-byte Win32 BOOL by default.
            /// </summary>
            public bool bDisplayd;
            public UInt16 wHubIndex;
            public UInt16 wPortIndex;
            /// <summary>
            /// 250 chars marshaled as UTF-16 take 500 bytes inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 250)]
            public char[] tszDevSN;
        }

        /// <summary>
        /// Uses Cdecl, unlike the StdCall imports. The DLL passes a pointer to the parameter
        /// struct, and it arrives here as a marshaled copy.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PFN_GPL32DownloaderCallback(ref S_GPL32DownloaderCallbackParam psParam);

        /// <summary>
        /// Takes a config file path, a script file path and the callback that receives events;
        /// CharSet.Auto marshals the strings as UTF-16 on Windows.
        /// </summary>
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloaderInitialize(string ptszConfigFile, string ptszScriptFile, PFN_GPL32DownloaderCallback pfnCallback);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloaderEnumerateDevices();

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static int DLL_GPL32DownloaderGetDeviceCount();

        /// <summary>
        /// Writes the serial into strBldDevSn, so the caller must give it enough capacity before
        /// the call.
        /// </summary>
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public extern static int DLL_GPL32DownloaderGetDeviceSerial(int i32DeviceIndex, StringBuilder strBldDevSn);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloadPlugInDevice(UInt16 wHubId, UInt16 wPortId, string ptszDeviceSN);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloadPlugOutDevice(UInt16 wHubId, UInt16 wPortId, string ptszDeviceSN);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloaderSelectDevice(string ptszDeviceSN);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPL32DownloaderCloseDevice(int i32DeviceIndex);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static int DLL_GPLB32DownloaderUninit(string ptszDevSN);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static int DLL_GPL32DownloadUninitUSBAgentLib();

        /// <summary>
        /// Passed by ref, so values the DLL writes come back in psMapInfo.
        /// </summary>
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPDwnLibGetUSBPortInfoByIdx(int i32DevIndex, ref S_DevMapInfo psMapInfo);

        /*----Fun set for designate device. if no designate, that call "default device" in the DLL-----*/
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static bool DLL_GPLB32SetOptType(byte byOptType, byte byAccType);

        //--------------------- For Debugger --------------------------------------
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_PreReg
        {
            /// <summary>
            /// Count of entries in use, out of MAX_REG_NUM. With default packing the struct is 3460
            /// bytes: 2 for this count, 384 for byCheckOpt, 2 of padding to align adwRegAdd at
            /// offset 388, then 1536 for each UInt32 array.
            /// </summary>
            public UInt16 byRegisterNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_REG_NUM)]
            public byte[] byCheckOpt;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_REG_NUM)]
            public UInt32[] adwRegAdd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_REG_NUM)]
            public UInt32[] adwRegVal;
        };

        /// <summary>
        /// Both pass-through calls share this signature and take the register table by ref, so
        /// results the DLL writes come back in it.
        /// </summary>
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 DLL_GPLB32CmdPassThrough(byte byWriteData, ref S_PreReg psPreReg);

        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 DLL_FT8215CmdPassThrough(byte byWriteData, ref S_PreReg psPreReg);


        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct S_ByteArrayDef
        {
            /// <summary>
            /// Fixed 64-byte buffer that is marshaled inline.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] byStatusBuf;
        }

        /// <summary>
        /// The result comes back in pbyNandID's 64-byte buffer, which is passed by ref.
        /// </summary>
        [DllImport("FTechUsbWrapperDllU.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public extern static Int32 DLL_GPLB32DownloaderGetNandID(string ptszDeviceSN, UInt32 dwStartAddr, ref S_ByteArrayDef pbyNandID, UInt32 dwDataCnt);//获取NandFlash ID

        public DllDebuggerAPI()
        {
            // The cast throws InvalidCastException if the main window is of another type, and
            // yields null before any main window exists.
            this.mainWindow = ((MainWindow)Application.Current.MainWindow);
        }

        /// <summary>
        /// Holding the delegate in a field keeps it alive as long as this instance. A delegate
        /// handed to native code must stay reachable, or a later call through it fails.
        /// </summary>
        PFN_GPL32DownloaderCallback pfnStatusCallback = new PFN_GPL32DownloaderCallback(_DeviceStatusCallback);
        
        /// <summary>
        /// Each case picks a CBCODE value for the event type. BEGIN_TASK, DONE_TASK_STEP, END_TASK
        /// and TEXT_CHANGED also update the static fields.
        /// </summary>
        public static void _DeviceStatusCallback(ref S_GPL32DownloaderCallbackParam pParam)
        {
            UInt32 dwCBCode = 0, nParam = 0;
            // Starts as the numeric type, 0 to 9; the plugged and unplugged cases reset it to 0.
            UInt32 nWParam = (UInt32)pParam.eParamType;
            // Defaults to the device serial. Text, code-file and track-info events replace it with
            // the string in sParam.
            string str = pParam.sStatusParam.ptszDevSN;
            switch (pParam.eParamType)
            {
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_DEVICE_PLUGGED:
                    dwCBCode = DllDebuggerAPI.CBCODE_DEVICEPLUGED;
                    nWParam = 0;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_DEVICE_UNPLUGGED:
                    dwCBCode = DllDebuggerAPI.CBCODE_DEVICEPULLOUTED;
                    nWParam = 0;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_BEGIN_TASK:
                    dwCBCode = DllDebuggerAPI.CBCODE_BEGINTASK;
                    nParam = pParam.sParam.dwParam;
                    // Unchecked cast: a count above Int32.MaxValue turns negative.
                    DllDebuggerAPI._sTotalStepCnt = (Int32)(nParam);
                    _dwDevStatus = (uint)(E_GPL32_MORTO_STATUS_TYPE.eFT8213_MOTOR_STATUS_RUN);
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_DONE_TASK_STEP:
                    dwCBCode = DllDebuggerAPI.CBCODE_DOTASK;
                    // Keeps only the low 16 bits, so a dwParam of 0x00010005 stores step 5.
                    nParam = (UInt16)(pParam.sParam.dwParam);
                    DllDebuggerAPI._sCurrentStepCnt = (Int32)(nParam);
                    _dwDevStatus = (uint)(E_GPL32_MORTO_STATUS_TYPE.eFT8213_MOTOR_STATUS_ISD);
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_END_TASK:
                    dwCBCode = DllDebuggerAPI.CBCODE_ENDTASK;
                    nParam = pParam.sParam.dwParam;
                    _dwDevStatus = (uint)(E_GPL32_MORTO_STATUS_TYPE.eFT8213_MOTOR_STATUS_START);
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_TEXT_CHANGED:
                    dwCBCode = DllDebuggerAPI.CBCODE_STATUSTXTCHANGED;
                    str = pParam.sParam.ptszParam;
                    // Kept so code outside the callback can read the latest status text.
                    DllDebuggerAPI._strTextChanged = str;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_WRITE_CODE_FILE:
                    dwCBCode = DllDebuggerAPI.CBCODE_WRITECODEFILE;
                    str = pParam.sParam.ptszParam;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_SET_PROGRESS_MAX_POS:
                    dwCBCode = DllDebuggerAPI.CBCODE_BEGINSUBTASK;
                    nParam = pParam.sParam.dwParam;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_SET_PROGRESS_POS:
                    dwCBCode = DllDebuggerAPI.CBCODE_DOSUBTASK;
                    nParam = pParam.sParam.dwParam;
                    break;
                case E_GPL32_DOWNLOADER_CALLBACK_PARAM_TYPE.eGPL32_DOWNLOADER_CALLBACK_SEND_TRACK_INFO:
                    dwCBCode = DllDebuggerAPI.CBCODE_SENDTRACKINFO;
                    str = pParam.sParam.ptszParam;
                    break;
                // Default 
                default:
                    break;
            }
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
    }
}
