// Stand-in for the recording server's Driver Framework (VideoOS.Platform.DriverFramework), the host's
// SDK that loads the driver and that no package registry serves. It holds only the members the driver
// calls, plus the host's entry points that the example and the tests use to drive it as the server does.
using System;
using System.Collections.Generic;
using System.Security;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;

namespace VideoOS.Platform.DriverFramework
{
    /// <summary>
    /// What a driver derives from to describe itself and make one container per hardware.
    /// </summary>
    public abstract class DriverDefinition
    {
        private DriverInfo _driverInfo;

        public DriverInfo DriverInfo => _driverInfo ??= CreateDriverInfo();

        /// <summary>
        /// Host entry: makes the container of one hardware; connecting is the host's next step.
        /// </summary>
        public Container GetContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            return CreateContainer(uri, userName, password, hardwareSettings);
        }

        protected abstract Container CreateContainer(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);

        protected abstract DriverInfo CreateDriverInfo();
    }

    /// <summary>
    /// Holds the managers of one hardware.
    /// </summary>
    public class Container
    {
        public Container(DriverDefinition definition)
        {
            Definition = definition;
        }

        public DriverDefinition Definition { get; }
        public ConnectionManager ConnectionManager { get; set; }
        public ConfigurationManager ConfigurationManager { get; set; }
        public OutputManager OutputManager { get; set; }
        public EventManager EventManager { get; } = new EventManager();
    }
}

namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class ConnectionManager
    {
        protected ConnectionManager(Container container)
        {
            Container = container;
        }

        public Container Container { get; }
        public abstract bool IsConnected { get; }

        public abstract void Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings);

        public abstract void Close();
    }

    public abstract class ConfigurationManager
    {
        protected ConfigurationManager(Container container)
        {
            Container = container;
        }

        public Container Container { get; }

        /// <summary>
        /// Host entries: detection and the device list.
        /// </summary>
        public ProductInformation GetProductInformation() => FetchProductInformation();
        public ICollection<DeviceDefinitionBase> GetDevices() => BuildDevices();

        protected abstract ProductInformation FetchProductInformation();
        protected abstract IDictionary<string, string> BuildHardwareSettings();
        protected abstract ICollection<ISetupField> BuildFields();
        protected abstract ICollection<EventDefinition> BuildHardwareEvents();
        protected abstract ICollection<DeviceDefinitionBase> BuildDevices();
    }

    public abstract class OutputManager
    {
        protected OutputManager(Container container)
        {
            Container = container;
        }

        public Container Container { get; }

        public abstract void ActivateOutput(string deviceId);
        public abstract void DeactivateOutput(string deviceId);
        public abstract void TriggerOutput(string deviceId, int durationMs);
    }

    public interface IEventManager
    {
        void NewEvent(string deviceId, Guid eventId);
    }

    /// <summary>
    /// Hands the driver's events on to the host through EventRaised.
    /// </summary>
    public class EventManager : IEventManager
    {
        public event Action<string, Guid> EventRaised;

        public void NewEvent(string deviceId, Guid eventId)
        {
            EventRaised?.Invoke(deviceId, eventId);
        }
    }
}

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class ProductDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class DriverInfo
    {
        // The host keys drivers on the id, name and manufacturer; the driver reads only these two.
        public DriverInfo(Guid driverId, string name, string manufacturer, string version, ICollection<ProductDefinition> supportedProducts)
        {
            Version = version;
            SupportedProducts = supportedProducts;
        }

        public string Version { get; }
        public ICollection<ProductDefinition> SupportedProducts { get; }
    }

    public class ProductInformation
    {
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string MacAddress { get; set; }
        public string SerialNumber { get; set; }
        public string Firmware { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareName { get; set; }
    }

    public interface ISetupField
    {
    }

    public class EventDefinition
    {
    }

    public abstract class DeviceDefinitionBase
    {
        public string DisplayName { get; set; }
        public string DeviceId { get; set; }
    }

    public class OutputDeviceDefinition : DeviceDefinitionBase
    {
        public bool SupportSetState { get; set; }
        public bool SupportTrigger { get; set; }
    }

    public class InputDeviceDefinition : DeviceDefinitionBase
    {
    }

    public static class EventId
    {
        public static readonly Guid InputActivated = new Guid("10a1d27a-56b3-42fa-93be-d7b55502f7b6");
        public static readonly Guid InputDeactivated = new Guid("f37076cd-c7d5-4979-9b7c-2d9d97a52963");
    }
}

namespace VideoOS.Platform.DriverFramework.Data.Settings
{
    public class HardwareSetting
    {
    }
}

namespace VideoOS.Platform.DriverFramework.Exceptions
{
    /// <summary>
    /// Tells the host that the hardware cannot be reached or refused the driver.
    /// </summary>
    public class ConnectionLostException : Exception
    {
        public ConnectionLostException(string message)
            : base(message)
        {
        }
    }
}

namespace VideoOS.Platform.DriverFramework.Utilities
{
    public static class Toolbox
    {
        /// <summary>
        /// The host's log; here the console's error stream, so that it stays apart from a program's output.
        /// </summary>
        public static class Log
        {
            public static void Trace(string message) => Console.Error.WriteLine(message);

            public static void LogError(string source, string message) => Console.Error.WriteLine(source + ": " + message);
        }
    }
}
