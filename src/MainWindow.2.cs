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
    }
}
