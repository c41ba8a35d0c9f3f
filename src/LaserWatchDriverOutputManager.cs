using System.Threading.Tasks;
using VideoOS.Platform.DriverFramework.Managers;

namespace LaserWatchDriver
{
    /// <summary>
    /// Switches the gateway's one digital output; the only output device is Constants.Output1Id.
    /// </summary>
    public class LaserWatchDriverOutputManager : OutputManager
    {
        /// <summary>
        /// The gateway names its digital output as it names its inputs ("diN").
        /// </summary>
        private const string _output = "do1";

        private new LaserWatchDriverContainer Container => (base.Container as LaserWatchDriverContainer);

        public LaserWatchDriverOutputManager(LaserWatchDriverContainer container)
            : base(container)
        {
        }

        public override void ActivateOutput(string deviceId)
        {
            Container.ConnectionManager.SetOutputState(_output, true);
        }

        public override void DeactivateOutput(string deviceId)
        {
            Container.ConnectionManager.SetOutputState(_output, false);
        }

        public override void TriggerOutput(string deviceId, int durationMs)
        {
            ActivateOutput(deviceId);
            // Switched off later on the thread pool, so the host's call returns at once.
            Task.Delay(durationMs).ContinueWith(_ => DeactivateOutput(deviceId));
        }
    }
}
