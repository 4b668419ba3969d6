/*
 * Keeps a master's working state as a three-state machine. StartService goes online, StartBusy and
 * EndBusy switch between online and busy, and EndService goes back to offline from any state.
 */
using Solrotix;

namespace Bralefen.User.Admin
{
    public class ServiceMasterInfo
    {
        private enum WorkingState:uint
        {
            OFFLINE,//未登録の場合もこのステータスになる
            ONLINE,
            BUSY,
        }
        private WorkingState m_state;

        public string busyMessage { get; private set; }
        public string name { get; private set; }

        public void StartService(string masterName)
        {
            name = masterName;
            m_state = WorkingState.ONLINE;
        }

        public void EndService()
        {
            // Ending service from busy leaves name and busyMessage set, but isReady then reports
            // false.
            m_state = WorkingState.OFFLINE;
        }

        /// <summary>
        /// Busy still counts as ready.
        /// </summary>
        public bool isReady { get { return (WorkingState.ONLINE == m_state || WorkingState.BUSY == m_state); } }
        public bool isBusy { get { return (WorkingState.BUSY == m_state); } }

        public void StartBusy(string busyMessage)
        {
            // Busy can only be entered from online; any other state logs a warning and leaves the
            // state and message unchanged.
            if (m_state != WorkingState.ONLINE)
            {
                Tracer.WriteWarn("無法設定到忙碌狀態，可能GM還未上線。 WorkingState:" + m_state);
                return;
            }
            m_state = WorkingState.BUSY;
            this.busyMessage = busyMessage;
        }
        public void EndBusy()
        {
            if (m_state != WorkingState.BUSY)
            {
                Tracer.WriteWarn("無法取消忙碌狀態。 WorkingState:" + m_state);
                return;
            }
            m_state = WorkingState.ONLINE;
        }

    }
}
