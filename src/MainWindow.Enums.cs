using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NPOI.HPSF;
using NPOI.HSSF.EventUserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.POIFS.FileSystem;
using NPOI.SS.Formula.Functions;
using NPOI.SS.Formula.PTG;
using NPOI.SS.UserModel;

namespace IxbeZo
{
    public partial class MainWindow
    {
        /// <summary>
        /// 操作的方式
        /// </summary>
        public enum E_BtnOptType 
        {
            /// <summary>
            /// Values are explicit and jump from 2 to 19, so adding or reordering members must not
            /// renumber the existing ones.
            /// </summary>
            eBtn_OPT_DEBUG = 1,
            eBtn_OPT_STOP = 2,
            eBtn_OPT_ON_OFF_TEST = 19
        };

        /// <summary>
        /// Result of the debug steps (ExecuteDebugOpt, InitParamBeforeDebug); 0 is success.
        /// </summary>
        public enum E_MstrRetTyp
        {
            E_RET_SUCCESS = 0,
            E_RET_FAIL = 1,
            E_RET_DEBUGGER_EXECUTE_FAIL = 2
        };

        /// <summary>
        /// Result of a parameter input check; 0 is success.
        /// </summary>
        public enum E_RetCodValues
        {
            PARAM_SET_SUCCESS = 0,
            PARAM_SET_FAIL = 1
        };

        /// <summary>
        /// comboBox_RPDAlign's index (byRpdAlignEn); any other index is the fourth mode.
        /// </summary>
        public enum TYPE_ALIGN_MODE
        {
            TYPE_ALIGN_MD_NA = 0,
            TYPE_ALIGN_MD_STA_STOP = 1,
            TYPE_ALIGN_MD_STA_JUMP = 2
        };

        /// <summary>
        /// comboBox_SpdCtrlMD's index (bySpdCtrlMd), numbered as SpdCtrlM_*: the start clock
        /// is chosen only in mode 3.
        /// </summary>
        public enum TYPE_SPEED_CTRL_MODE
        {
            TYPE_SPD_MD_PWM_WM = SpdCtrlM_CLOCK
        };
    }
}
