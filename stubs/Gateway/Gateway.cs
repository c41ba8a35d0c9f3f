// Stand-in for the IP gateway of laser sensors, a device that is not here: it serves the gateway's
// HTTP protocol on 127.0.0.1 for one device, queues that device's input changes for pullpoints and
// keeps the state of its outputs.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace IPGateway
{
    /// <summary>
    /// One gateway with one device, known by its MAC and guarded by one user and password.
    /// </summary>
    public class Gateway
    {
        private const int _pullpointWaitMs = 2000;

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _mac;
        private readonly string _authorization;
        private readonly BlockingCollection<string> _inputChanges = new BlockingCollection<string>();
        private readonly ConcurrentDictionary<string, bool> _pullpoints = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, bool> _outputs = new ConcurrentDictionary<string, bool>();

        public Gateway(int port, string mac, string userName, string password)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _mac = mac;
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
        }

        public bool Paired { get; private set; }

        public bool OutputState(string output) => _outputs.TryGetValue(output, out var on) && on;

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>
        /// Queues an input change of the device; the next pullpoint read takes it.
        /// </summary>
        public void SetInput(string input, int state)
        {
            _inputChanges.Add(JsonSerializer.Serialize(new { input, state }));
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Stop ends the pending wait.
                    return;
                }
                // Each request on its own, so a waiting pullpoint holds up no other request.
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var method = request.HttpMethod;
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            string body = null;
            int status;
            if (path is ["pullpoints", var pullpointId])
            {
                status = !_pullpoints.ContainsKey(pullpointId) ? 404 : _inputChanges.TryTake(out body, _pullpointWaitMs) ? 200 : 204;
            }
            else if (path is not ["devices", var mac, ..] || !string.Equals(mac, _mac, StringComparison.OrdinalIgnoreCase))
            {
                status = 404;
            }
            else if (path is [_, _, "pullpoints"] && method == "POST")
            {
                body = Guid.NewGuid().ToString("N");
                _pullpoints[body] = true;
                status = 200;
            }
            else if (request.Headers["Authorization"] != _authorization)
            {
                status = 401;
            }
            else if (path is [_, _, "credentials"] && method == "GET")
            {
                status = 200;
            }
            else if (path is [_, _, "pair"] && method == "POST")
            {
                Paired = true;
                Console.WriteLine("device " + _mac + " paired");
                status = 200;
            }
            else if (path is [_, _, "outputs", var output] && method == "PUT")
            {
                var on = new StreamReader(request.InputStream).ReadToEnd().Trim() == "1";
                _outputs[output] = on;
                Console.WriteLine(output + (on ? " on" : " off"));
                status = 200;
            }
            else
            {
                status = 404;
            }

            context.Response.StatusCode = status;
            if (body != null)
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }

    /// <summary>
    /// Runs a gateway: PORT MAC USER PASSWORD; each stdin line "INPUT STATE" queues an input change.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var gateway = new Gateway(int.Parse(args[0]), args[1], args[2], args[3]);
            gateway.Start();
            Console.WriteLine("Gateway for device " + args[1] + " on http://127.0.0.1:" + args[0] + "/; type INPUT STATE, e.g. di7 1");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && int.TryParse(words[1], out var state))
                    gateway.SetInput(words[0], state);
                else
                    Console.WriteLine("Expected INPUT STATE, e.g. di7 1, refpoint 0 or wa 1");
            }
            // Without input it goes on serving until it is stopped.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
