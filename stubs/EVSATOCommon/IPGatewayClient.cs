// Replacement for the gateway maker's client library (EVSATOCommon), which is not to be had: the
// IPGatewayClient members the driver calls, speaking the gateway's HTTP protocol that stubs/Gateway
// serves, and the SecureString extension the driver uses for its password.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Text.Json;

namespace EVSATOCommon
{
    /// <summary>
    /// Talks to one IP gateway at http://ip:port; devices behind it are addressed by MAC.
    /// </summary>
    public class IPGatewayClient
    {
        private readonly string _baseAddress;
        private readonly HttpClient _httpClient;

        public IPGatewayClient(string ip, int port, HttpClient httpClient)
        {
            _baseAddress = "http://" + ip + ":" + port;
            _httpClient = httpClient;
        }

        public bool VerifyCredentials(string mac, string userName, string password)
        {
            using (var response = Send(HttpMethod.Get, "/devices/" + mac + "/credentials", null, userName, password))
                return response.StatusCode == HttpStatusCode.OK;
        }

        public void PairDevice(string mac, string userName, string password)
        {
            Send(HttpMethod.Post, "/devices/" + mac + "/pair", null, userName, password).EnsureSuccessStatusCode().Dispose();
        }

        public string CreatePullpoint(string mac)
        {
            using (var response = Send(HttpMethod.Post, "/devices/" + mac + "/pullpoints", null, null, null).EnsureSuccessStatusCode())
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// The device's next input change as "input" (string) and "state" (int), or null when the
        /// gateway had none within its wait.
        /// </summary>
        public Dictionary<string, object> GetEvent(string pullpointId)
        {
            using (var response = Send(HttpMethod.Get, "/pullpoints/" + pullpointId, null, null, null).EnsureSuccessStatusCode())
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return null;
                using (var message = JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()))
                {
                    return new Dictionary<string, object>
                    {
                        ["input"] = message.RootElement.GetProperty("input").GetString(),
                        ["state"] = message.RootElement.GetProperty("state").GetInt32(),
                    };
                }
            }
        }

        public void SetOutputState(string mac, string output, bool state, string userName, string password)
        {
            Send(HttpMethod.Put, "/devices/" + mac + "/outputs/" + output, state ? "1" : "0", userName, password).EnsureSuccessStatusCode().Dispose();
        }

        private HttpResponseMessage Send(HttpMethod method, string path, string body, string userName, string password)
        {
            var request = new HttpRequestMessage(method, _baseAddress + path);
            if (body != null)
                request.Content = new StringContent(body);
            if (userName != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password)));
            return _httpClient.Send(request);
        }
    }

    public static class SecureStringExtensions
    {
        /// <summary>
        /// The plain text of a SecureString, for protocols that send the password itself.
        /// </summary>
        public static string ToRawString(this SecureString value)
        {
            return new NetworkCredential(string.Empty, value).Password;
        }
    }
}
