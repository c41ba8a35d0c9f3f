using System.Security;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data.Settings;

namespace LaserWatchDriver
{
    /// <summary>
    /// This is the context container, which contain different types of Managers that singleton to your created instance
    /// </summary>
    public class LaserWatchDriverContainer : Container
    {
        /// <summary>
        /// Typed view of the base connection manager, used by the configuration manager and poller
        /// owner.
        /// </summary>
        public new LaserWatchDriverConnectionManager ConnectionManager => (base.ConnectionManager as LaserWatchDriverConnectionManager);
        public LaserWatchDriverContainer(DriverDefinition definition)
                    : base(definition)
        {
            // Managers are created once per container, so each hardware instance has its own
            // connection and poller.
            OutputManager = new LaserWatchDriverOutputManager(this);
            base.ConnectionManager = new LaserWatchDriverConnectionManager(this);
            ConfigurationManager = new LaserWatchDriverConfigurationManager(this);
        }
    }
}
