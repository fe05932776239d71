using Communication;
using Communication.Model;
using EvritraOne.League;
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
        /// Shows the pop-up for a phone's request (call on the UI thread). The user's answer goes back to the
        /// phone; an accepted phone becomes the connected entry of the device list.
        /// </summary>
        public void PhoneToWindowPop(ConnectionTask task, int type)
        {
            _logger.Info($"PhoneToWindowPop type = {type} task = {task}");
            PhoneConnectPopWindow pop = new PhoneConnectPopWindow(task);
            pop.Closed += (s, e) =>
            {
                if (pop.Accepted)
                {
                    task.ConnectState = EmConnState.Connected;
                    TransStateHolder.Instance.WorkState = EmWorkState.Connected;
                    SearchDeviceWindow.GetInstance().SetConnectedShareEndUser(task);
                }
                else
                {
                    task.ConnectState = EmConnState.Disconnected;
                }
                _logger.Info($"PhoneToWindowPop answered task = {task}");
                LeagueCommunication.GetInstance().ReplyConnectionRequest(task, pop.Accepted);
            };
            pop.Show();
        }
    }
}
