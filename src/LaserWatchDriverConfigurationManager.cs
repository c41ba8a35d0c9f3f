/*
 * Describes the connected hardware to the driver framework. FetchProductInformation first requires
 * a live connection and a successful pairing. It then reports product details, taking the product
 * from the driver definition and the MAC from the connection manager. BuildDevices declares
 * twenty-three devices in a fixed order: one output, twenty alarm zone inputs, the reference point
 * and the weather alarm. All use GUIDs from Constants that InputPoller also uses. Hardware
 * settings, setup fields and hardware events are returned empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Exceptions;
using VideoOS.Platform.DriverFramework.Managers;

namespace LaserWatchDriver
{
    public class LaserWatchDriverConfigurationManager : ConfigurationManager
    {
        /// <summary>
        /// These three values are fixed strings reported as-is, not read from the device.
        /// </summary>
        private const string _firmware = "LaserWatch firmware";
        private const string _firmwareVersion = "1.8";
        private const string _hardwareName = "LaserWatch sensor";

        /// <summary>
        /// Typed view of the base container, giving access to the connection manager's pairing call
        /// and Mac property.
        /// </summary>
        private new LaserWatchDriverContainer Container => (base.Container as LaserWatchDriverContainer);

        public LaserWatchDriverConfigurationManager(LaserWatchDriverContainer container)
            : base(container)
        {
        }

        protected override ProductInformation FetchProductInformation()
        {
            // The connection check comes first so pairing is never attempted on a manager whose
            // credentials were not verified.
            if (!Container.ConnectionManager.IsConnected)
                throw new ConnectionLostException("Connection not established");

            try
            {
                // Any pairing error is replaced by ConnectionLostException, so the framework sees
                // a lost connection rather than the client's own exception.
                Container.ConnectionManager.PairDevice();
            }
            catch (Exception)
            {
                throw new ConnectionLostException("Pairing failed");
            }

            var driverInfo = Container.Definition.DriverInfo;
            // The driver info lists only Product1, so this is the product defined in Constants.
            var productDefinition = driverInfo.SupportedProducts.FirstOrDefault();
            // The colon-separated MAC is reported both as MacAddress and as SerialNumber.
            var mac = Container.ConnectionManager.Mac;
            return new ProductInformation
            {  
                ProductId = productDefinition.Id,
                ProductName = productDefinition.Name,
                ProductVersion = driverInfo.Version,
                MacAddress = mac,
                FirmwareVersion = _firmwareVersion,
                Firmware = _firmware,
                HardwareName = _hardwareName,
                SerialNumber = mac,                
            };
        }

        protected override IDictionary<string, string> BuildHardwareSettings()
        {
            // No hardware settings, setup fields or hardware events are offered; these three
            // overrides return new empty collections.
            return new Dictionary<string, string> { };
        }

        protected override ICollection<ISetupField> BuildFields()
        {
            return new List<ISetupField> { };
        }

        protected override ICollection<EventDefinition> BuildHardwareEvents()
        {
            return new List<EventDefinition> { };
        }

        protected override ICollection<DeviceDefinitionBase> BuildDevices()
        {
            var deviceDefinitions = new List<DeviceDefinitionBase>();
            // The output is declared first, ahead of every input.
            deviceDefinitions.Add(new OutputDeviceDefinition
            {
                DisplayName = "Digital output",
                DeviceId = Constants.Output1Id.ToString(),
                SupportSetState = true,
                SupportTrigger = true
            });

            // inputs
            for (int i = 0; i < Constants.InputIds.Count(); i++)
            {
                // For i = 0 the name is "Alarm zone 1" with InputIds[0]. This matches the zone
                // number InputPoller parses from "di1", so names and events line up.
                deviceDefinitions.Add(new InputDeviceDefinition
                {
                    DisplayName = "Alarm zone " + (i + 1),
                    DeviceId = Constants.InputIds[i].ToString(),                  
                });
            }

            // reference point
            deviceDefinitions.Add(new InputDeviceDefinition
            {
                DisplayName = "Reference point",
                DeviceId = Constants.ReferencePointId.ToString(),
            });

            // weather alarm
            deviceDefinitions.Add(new InputDeviceDefinition
            {
                DisplayName = "Weather alarm",
                DeviceId = Constants.WeatherAlarmId.ToString(),
            });

            return deviceDefinitions;
        }

        private static ICollection<EventDefinition> BuildDeviceEvents()
        {
            return new List<EventDefinition>();
        }
    }
}
