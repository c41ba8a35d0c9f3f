/*
 * Owns the link to the gateway through an IPGatewayClient. Connect splits the URI host into a
 * gateway host and a device MAC, then builds the client over one shared HttpClient. It stores the
 * credential check's result as the connection state and starts a new InputPoller. The other public
 * methods forward to that client and pass the stored MAC or pullpoint ID, plus the user name and
 * password where the call takes them. Close stops the poller and clears the connected flag, so a
 * later Connect builds everything again.
 */
using EVSATOCommon;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Exceptions;
using VideoOS.Platform.DriverFramework.Managers;

namespace LaserWatchDriver
{
    public class LaserWatchDriverConnectionManager : ConnectionManager
    {
        private InputPoller _inputPoller;

        private Uri _uri;
        private string _userName;
        private SecureString _password;
        private string _mac;
        /// <summary>
        /// Holds the result of VerifyCredentials. While it is true, Connect returns at once. After
        /// a false result or Close, Connect runs in full again.
        /// </summary>
        private bool _connected = false;
        private IPGatewayClient _client;

        /// <summary>
        /// One HttpClient for the manager's lifetime, handed to every IPGatewayClient that Connect
        /// creates.
        /// </summary>
        private HttpClient _httpClient = new HttpClient();

        public LaserWatchDriverConnectionManager(LaserWatchDriverContainer container)
                    : base(container)
        {
            
        }

        public override void Connect(Uri uri, string userName, SecureString password, ICollection<HardwareSetting> hardwareSettings)
        {
            if (_connected)
                return;

            _uri = uri;
            _userName = userName;
            _password = password;

            // For a host "h-aa-bb", ParseUri gives the gateway host "h" and the MAC "AA-BB". The
            // port comes from the URI itself.
            var components = ParseUri(uri);
            _client = new IPGatewayClient(components[0], uri.Port, _httpClient);
            _mac = components[1];
            _connected = _client.VerifyCredentials(_mac, _userName, _password.ToRawString());

            // A poller left by an earlier failed Connect would poll on forever.
            _inputPoller?.Stop();
            _inputPoller = new InputPoller(Container.EventManager, this);
            _inputPoller.Start();
        }

        public string CreatePullpoint()
        {
            return _client.CreatePullpoint(_mac);
        }

        public Dictionary<string, object> GetMessage(string pullpointId)
        {
            return _client.GetEvent(pullpointId);
        }

        public void SetOutputState(string output, bool state)
        {
            _client.SetOutputState(_mac, output, state, _userName, _password.ToRawString());
        }

        public void PairDevice()
        {
            _client.PairDevice(_mac, _userName, _password.ToRawString());
        }

        private string[] ParseUri(Uri uri)
        {
            // The split happens at the first hyphen. A host with no hyphen makes IndexOf return
            // -1, so Substring throws ArgumentOutOfRangeException.
            var ip = uri.Host.Substring(0, uri.Host.IndexOf('-'));
            var mac = uri.Host.Substring(uri.Host.IndexOf('-') + 1).ToUpper();
            return new string[] { ip, mac };
        }



        public override void Close()
        {
            // Stopping the poller only sets its flag; its thread ends after its current gateway
            // call returns.
            _inputPoller?.Stop();
            _connected = false;
        }

        /// <summary>
        /// Converts the stored "AA-BB" form to "AA:BB" for product information.
        /// </summary>
        public string Mac => _mac.Replace('-', ':').ToUpper();

        public override bool IsConnected => _connected;
    }
}
