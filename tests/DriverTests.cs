/*
 * Drives the driver through its definition and container, as the recording server does, against a
 * Gateway running in the same process. xUnit builds a new instance for each test, so each test
 * gets its own free port, gateway and container, and Dispose closes the connection before stopping
 * the gateway. The tests cover connecting after a refused attempt, detection with pairing, refusal
 * of a bad password or address, the device list and its order, mapping input changes to events,
 * and switching and pulsing the output.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using IPGateway;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Exceptions;
using Xunit;

namespace LaserWatchDriver.Tests
{
    /// <summary>
    /// Drives the driver as the recording server does, through its definition and container, against
    /// an in-process gateway on a free loopback port.
    /// </summary>
    public class DriverTests : IDisposable
    {
        private const string _mac = "aa-bb-cc-dd-ee-ff";
        private readonly Gateway _gateway;
        private readonly Uri _uri;
        private readonly Container _container;

        public DriverTests()
        {
            // Binding to port 0 lets the operating system choose a free loopback port, which is
            // read and released so the gateway can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _gateway = new Gateway(port, _mac, "admin", "secret");
            _gateway.Start();
            _uri = new Uri($"http://127.0.0.1-{_mac}:{port}/");
            _container = new LaserWatchDriverDriverDefinition().GetContainer(_uri, "admin", Secure("secret"), null);
        }

        public void Dispose()
        {
            // The poller runs on a foreground thread until Close.
            _container.ConnectionManager.Close();
            _gateway.Stop();
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
                secure.AppendChar(c);
            return secure;
        }

        [Fact]
        public void ConnectsPairsOnDetectionAndCloses()
        {
            var events = new BlockingCollection<(string, Guid)>();
            _container.EventManager.EventRaised += (deviceId, eventId) => events.Add((deviceId, eventId));
            // A retry after a wrong password must not leave the first poller running.
            _container.ConnectionManager.Connect(_uri, "admin", Secure("wrong"), null);
            // The second Connect must succeed on the same container, and after Close no poller
            // from either attempt may be left to take input changes.
            _container.ConnectionManager.Connect(_uri, "admin", Secure("secret"), null);
            Assert.True(_container.ConnectionManager.IsConnected);

            var product = _container.ConfigurationManager.GetProductInformation();
            // Pairing happens during detection, not during Connect.
            Assert.True(_gateway.Paired);
            Assert.Equal(Constants.Product1.Id, product.ProductId);
            // The driver reports the MAC upper-cased with colons, although the URI gives it
            // lower-cased with hyphens. The serial number checked next is the same string.
            Assert.Equal("AA:BB:CC:DD:EE:FF", product.MacAddress);
            Assert.Equal("AA:BB:CC:DD:EE:FF", product.SerialNumber);
            Assert.Equal("1.0", product.ProductVersion);

            _container.ConnectionManager.Close();
            Assert.False(_container.ConnectionManager.IsConnected);
            // Once the pending pullpoint wait is over, no poller takes input changes any more.
            Thread.Sleep(3000);
            _gateway.SetInput("di1", 1);
            Assert.False(events.TryTake(out _, 2500));
        }

        [Fact]
        public void WrongPasswordOrAddressIsRefused()
        {
            _container.ConnectionManager.Connect(_uri, "admin", Secure("wrong"), null);
            Assert.False(_container.ConnectionManager.IsConnected);
            // After a refused Connect, detection fails with ConnectionLostException and never
            // reaches the pair request.
            Assert.Throws<ConnectionLostException>(() => _container.ConfigurationManager.GetProductInformation());
            Assert.False(_gateway.Paired);

            // The host must have the form IP-MAC.
            Assert.ThrowsAny<ArgumentException>(() => _container.ConnectionManager.Connect(new Uri("http://127.0.0.1:8080/"), "admin", Secure("secret"), null));
        }

        [Fact]
        public void ListsOutputZonesReferencePointAndWeatherAlarm()
        {
            var devices = _container.ConfigurationManager.GetDevices().ToList();

            // 23 devices are the output, 20 alarm zones, the reference point and the weather
            // alarm, in that order.
            Assert.Equal(23, devices.Count);
            Assert.IsType<OutputDeviceDefinition>(devices[0]);
            Assert.Equal(Constants.Output1Id.ToString(), devices[0].DeviceId);
            for (int i = 0; i < 20; i++)
            {
                // Zone i sits at devices[i + 1] behind the output. For example, InputIds[0] is
                // "Alarm zone 1" at index 1.
                Assert.IsType<InputDeviceDefinition>(devices[i + 1]);
                Assert.Equal(Constants.InputIds[i].ToString(), devices[i + 1].DeviceId);
                Assert.Equal("Alarm zone " + (i + 1), devices[i + 1].DisplayName);
            }
            Assert.Equal(Constants.ReferencePointId.ToString(), devices[21].DeviceId);
            Assert.Equal(Constants.WeatherAlarmId.ToString(), devices[22].DeviceId);
        }

        [Fact]
        public void TurnsInputChangesIntoEvents()
        {
            var events = new BlockingCollection<(string, Guid)>();
            _container.EventManager.EventRaised += (deviceId, eventId) => events.Add((deviceId, eventId));
            _container.ConnectionManager.Connect(_uri, "admin", Secure("secret"), null);

            // di7 maps to InputIds[6], the zone number minus one. "DI3" shows that the input name
            // is matched without regard to case. State 1 gives InputActivated and 0 gives
            // InputDeactivated.
            _gateway.SetInput("di7", 1);
            _gateway.SetInput("DI3", 0);
            _gateway.SetInput("refpoint", 1);
            _gateway.SetInput("wa", 0);
            // No zone 21: dropped, and the poller goes on with a new pullpoint.
            _gateway.SetInput("di21", 1);
            // The gateway hands changes out first in, first out, so events must come in this
            // order. di1 arriving after the dropped di21 proves that polling went on.
            _gateway.SetInput("di1", 1);

            var expected = new[]
            {
                (Constants.InputIds[6], EventId.InputActivated),
                (Constants.InputIds[2], EventId.InputDeactivated),
                (Constants.ReferencePointId, EventId.InputActivated),
                (Constants.WeatherAlarmId, EventId.InputDeactivated),
                (Constants.InputIds[0], EventId.InputActivated),
            };
            foreach (var (deviceId, eventId) in expected)
            {
                Assert.True(events.TryTake(out var received, 10000), "no event for " + deviceId);
                Assert.Equal((deviceId.ToString(), eventId), received);
            }
        }

        [Fact]
        public void SwitchesAndTriggersTheDigitalOutput()
        {
            _container.ConnectionManager.Connect(_uri, "admin", Secure("secret"), null);
            var output = Constants.Output1Id.ToString();

            _container.OutputManager.ActivateOutput(output);
            Assert.True(_gateway.OutputState("do1"));
            _container.OutputManager.DeactivateOutput(output);
            Assert.False(_gateway.OutputState("do1"));

            // TriggerOutput switches the output on before it returns, so the next check holds at
            // once. The switch-off comes later from the thread pool, after 200 ms, and is awaited
            // for up to 5 s.
            _container.OutputManager.TriggerOutput(output, 200);
            Assert.True(_gateway.OutputState("do1"));
            Assert.True(SpinWait.SpinUntil(() => !_gateway.OutputState("do1"), 5000));
        }
    }
}
