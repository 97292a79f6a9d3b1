namespace IxbeZo
{
    /// <summary>
    /// One connected debugger in MainWindow.m_DevList: its serial and what it is doing.
    /// </summary>
    public class CDevListItemData
    {
        public enum WORKER_STATE
        {
            WS_IDLE,
            WS_READY,
            WS_DOINGTASK,
            WS_ENDEDTASK
        };

        public string m_strDevSN;
        public WORKER_STATE DevWorkState;
    }
}
