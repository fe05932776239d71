using Communication;
using Communication.Model;
using NLog;

namespace IxteTix
{
    /// <summary>
    /// Coordinates the windows of the engine.
    /// </summary>
    public class AppManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly AppManager instance = new AppManager();

        /// <summary>
        /// The single manager.
        /// </summary>
        public static AppManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Shows the pop-up for a phone's request (call on the UI thread). An accepted phone becomes the
        /// connected, selected entry of the device list; GarriTra is told the answer.
        /// </summary>
        public void PhoneToWindowPop(ConnectionTask task, int type)
        {
            _logger.Info($"PhoneToWindowPop type = {type} task = {task}");
            PhoneConnectPopWindow pop = new PhoneConnectPopWindow(task);
            pop.Closed += (s, e) =>
            {
                _logger.Info($"PhoneToWindowPop accepted = {pop.Accepted} task = {task}");
                if (task.ConnectState != EmConnState.Connecting)
                {
                    // the phone left while the pop-up was open
                    return;
                }
                if (pop.Accepted)
                {
                    task.ConnectState = EmConnState.Connected;
                    SearchDeviceWindow.GetInstance().SetConnectedShareEndUser(task);
                }
                else
                {
                    task.ConnectState = EmConnState.Disconnected;
                }
                LOEngineManager.Instance.SendConnectStatus(task);
            };
            pop.Show();
        }
    }
}
