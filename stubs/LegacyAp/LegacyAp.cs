// Stand-in for the Wi-Fi legacy access point (soft AP) that the phone joins: the Wi-Fi radio is not available.
// It keeps the AP's state only: starting marks the AP as existing.
using NLog;

namespace EvritraOne.League.LegacyAp
{
    /// <summary>
    /// Wi-Fi legacy access point for the phone.
    /// </summary>
    public class LegacyAp
    {
        /// <summary>
        /// Whether the access point exists.
        /// </summary>
        public enum EmLegacyExist
        {
            LegacyAPExist_No,
            LegacyAPExist_Yes
        }

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly LegacyAp instance = new LegacyAp();

        /// <summary>
        /// The single access point.
        /// </summary>
        public static LegacyAp Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Whether the access point exists.
        /// </summary>
        public EmLegacyExist emLegacyExist = EmLegacyExist.LegacyAPExist_No;

        /// <summary>
        /// Starts the access point unless it already exists.
        /// </summary>
        public void WifiLegacyAPStart()
        {
            if (emLegacyExist == EmLegacyExist.LegacyAPExist_Yes)
            {
                _logger.Info("WifiLegacyAPStart: already exists");
                return;
            }
            emLegacyExist = EmLegacyExist.LegacyAPExist_Yes;
            _logger.Info("WifiLegacyAPStart: started");
        }
    }
}
