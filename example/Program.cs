/*
 * Runs the driver from the command line in the recording server's place. It builds the driver's
 * container for the gateway URI and credentials, attaches an event printer, and connects. It then
 * asks for product detection and the device list, and finally turns lines from standard input into
 * output commands. The printer is attached before Connect, so input changes reported after
 * connecting are printed. The printer reads the captured variable names, so replacing that
 * dictionary after the device list makes later events show display names instead of ids. The
 * connection is closed on both the refused path and the normal exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Exceptions;

namespace LaserWatchDriver.Example
{
    /// <summary>
    /// Does the recording server's part: makes the driver's container, connects, detects the product,
    /// lists the devices, prints input events and hands output commands read from stdin to the driver.
    /// Arguments: http://IP-MAC:PORT/ USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var uri = new Uri(args[0]);
            var password = new SecureString();
            foreach (var c in args[2])
                password.AppendChar(c);

            var container = new LaserWatchDriverDriverDefinition().GetContainer(uri, args[1], password, null);
            // Filled once the devices are known; until then an event shows the device id.
            var names = new Dictionary<string, string>();
            container.EventManager.EventRaised += (deviceId, eventId) =>
                Console.WriteLine(names.GetValueOrDefault(deviceId, deviceId) + ": " + (eventId == EventId.InputActivated ? "input activated" : "input deactivated"));
            container.ConnectionManager.Connect(uri, args[1], password, null);

            try
            {
                // Detection throws ConnectionLostException when Connect was refused, for example
                // after a wrong password, as the tests show. On success it also pairs the device.
                var product = container.ConfigurationManager.GetProductInformation();
                Console.WriteLine($"{product.ProductName}: MAC {product.MacAddress}, serial number {product.SerialNumber}, firmware {product.Firmware} {product.FirmwareVersion}, version {product.ProductVersion}");
            }
            catch (ConnectionLostException ex)
            {
                Console.WriteLine("Detection refused: " + ex.Message);
                container.ConnectionManager.Close();
                return 1;
            }

            var devices = container.ConfigurationManager.GetDevices();
            foreach (var device in devices)
                Console.WriteLine($"  {device.DisplayName} {device.DeviceId}");
            // Assigning a new dictionary to the variable is enough, because the event lambda
            // captured the variable itself and not the earlier empty dictionary.
            names = devices.ToDictionary(device => device.DeviceId, device => device.DisplayName);

            Console.WriteLine("Type activate, deactivate or trigger MS; end of input closes.");
            // Only this id is offered, and the output manager switches the gateway's output do1
            // whatever id it is given.
            var output = Constants.Output1Id.ToString();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Removing empty entries lets repeated spaces still match. Each list pattern needs
                // an exact word count, so "trigger 500 now" or "trigger x" falls through to the
                // usage message.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words is ["activate"])
                    container.OutputManager.ActivateOutput(output);
                else if (words is ["deactivate"])
                    container.OutputManager.DeactivateOutput(output);
                else if (words is ["trigger", var ms] && int.TryParse(ms, out var durationMs))
                    container.OutputManager.TriggerOutput(output, durationMs);
                else
                    Console.WriteLine("Expected activate, deactivate or trigger MS");
            }
            container.ConnectionManager.Close();
            return 0;
        }
    }
}
