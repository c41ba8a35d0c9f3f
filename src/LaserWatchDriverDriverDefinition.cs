/*
 * Entry point the framework uses to learn about the driver and to get a container per hardware.
 * CreateDriverInfo reports the driver ID, name and version, with Product1 as the sole product.
 */
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;

namespace LaserWatchDriver
{
    public class LaserWatchDriverDriverDefinition : DriverDefinition
    {
        protected override Container CreateContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            // The URI, credentials and settings are not used here; the container only creates its
            // managers.
            return new LaserWatchDriverContainer(this);
        }

        protected override DriverInfo CreateDriverInfo()
        {
            return new DriverInfo(Constants.DriverId, "LaserWatch", "EVSATO", "1.0", new[] { Constants.Product1 });
        }
    }
}
