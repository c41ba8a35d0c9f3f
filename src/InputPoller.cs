/*
 * Turns gateway messages into input events on a dedicated thread. Start builds the thread, whose
 * loop asks the connection manager for a pullpoint and then reads messages from it until shutdown
 * or a failure. Each message names an input and a state. Names of the form "di" plus a number map
 * to a zone GUID, and "refpoint" and "wa" map to their own device GUIDs. The result goes to the
 * event manager as an InputActivated or InputDeactivated event. Stop only raises a flag that both
 * loops check, so the thread ends on its own after its current call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;
using VideoOS.Platform.DriverFramework.Utilities;

namespace LaserWatchDriver
{
    public class InputPoller
    {
        private IEventManager _eventManager;
        /// <summary>
        /// Written by Stop and read by both loops on the listener thread; it is never reset, so a
        /// stopped poller cannot be restarted.
        /// </summary>
        private bool _shuttingDown;
        private readonly LaserWatchDriverConnectionManager _connectionManager;
        private readonly IDictionary<string, Action<string>> _eventHandlers = new Dictionary<string, Action<string>>();
        private Lazy<Thread> _listenerThread;
        

        /// <summary>
        /// The connection manager supplies the pullpoints and messages. The event manager receives
        /// one NewEvent per recognised message.
        /// </summary>
        public InputPoller(IEventManager eventManager, LaserWatchDriverConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _eventManager = eventManager;
        }

        public void Start()
        {
            Toolbox.Log.Trace("Input poller starting");
            // The Lazy defers building the thread until Value is read just below. Each Start
            // assigns a fresh Lazy.
            _listenerThread = new Lazy<Thread>(() =>
            {
                return new Thread(CommunicationThreadMainLoop)
                {
                    Name = "LaserWatchDriver driver listener thread for input events",
                };
            }, LazyThreadSafetyMode.ExecutionAndPublication);
            _listenerThread.Value.Start();
        }

        public void Stop()
        {
            Toolbox.Log.Trace("Input poller stopping");
            // There is no join here. The loops notice the flag only at their next check, which
            // comes after any GetMessage call in progress has returned.
            _shuttingDown = true;
        }

        private void CommunicationThreadMainLoop()
        {
            // Matches whole names such as "di7" or, because of IgnoreCase, "DI7"; group 1 captures
            // the zone number, here "7".
            var inputPattern = @"^di(\d+)$";
            while (!_shuttingDown)
            {
                try
                {                                     
                    // Each outer pass starts a new pullpoint. A failure here is logged by the
                    // outer catch, which waits before the next attempt.
                    var pullpointId = _connectionManager.CreatePullpoint();

                    while (!_shuttingDown)
                    {
                        // A failed read goes to the outer catch, which logs it and waits before the
                        // next pullpoint, so a gateway that keeps failing reads is not flooded.
                        Dictionary<string, dynamic> message = _connectionManager.GetMessage(pullpointId);
                        try
                        {
                            // A null message makes Regex.Match receive null and throw, which lands
                            // in the inner catch.
                            Match match = Regex.Match(message?["input"], inputPattern, RegexOptions.IgnoreCase);
                            if (message != null && match != null && match.Success)
                            {
                                // Only a state of exactly 1 counts as activated. Any other
                                // integer, such as 0, gives InputDeactivated.
                                Guid eventId = (int)message["state"] == 1 ? EventId.InputActivated : EventId.InputDeactivated;
                                // For "di7", zone is 7 and the device is InputIds[6]. A zone of 0
                                // or above 20 indexes outside the array, and the inner catch then
                                // drops the pullpoint.
                                int zone = int.Parse(match.Groups[1].Value);
                                Guid deviceId = Constants.InputIds[zone - 1];
                                _eventManager.NewEvent(deviceId.ToString(), eventId);
                            }
                            else if (message != null && message?["input"] == "refpoint")
                            {
                                // This comparison and the "wa" one below are exact and
                                // case-sensitive, unlike the zone pattern. An input name matching
                                // none of the three is skipped without an event.
                                Guid eventId = (int)message["state"] == 1 ? EventId.InputActivated : EventId.InputDeactivated;
                                _eventManager.NewEvent(Constants.ReferencePointId.ToString(), eventId);
                            }
                            else if (message != null && message?["input"] == "wa")
                            {
                                Guid eventId = (int)message["state"] == 1 ? EventId.InputActivated : EventId.InputDeactivated;
                                _eventManager.NewEvent(Constants.WeatherAlarmId.ToString(), eventId);
                            }

                        }
                        catch (Exception)
                        {
                            // A handling error (no message, or one it can't use) drops this
                            // pullpoint; the outer loop creates the next one at once.
                            break;
                        }
                        
                        
                        
                    }
                }
                catch (Exception ex)
                {
                    Toolbox.Log.LogError("Input poller", ex.StackTrace);
                    // Waits three seconds after any failure that reached the outer catch, then
                    // loops to create a fresh pullpoint unless shutdown was requested.
                    Thread.Sleep(3000);
                }
            }
        }

        private void ProcessEvents(string[] events)
        {
            foreach (var receivedEvent in events)
            {
                var action = GetAction(receivedEvent);
                action?.Invoke(receivedEvent);
            }
        }


        private Action<string> GetAction(string receivedEvent)
        {
            Action<string> handler;
            if (_eventHandlers.TryGetValue(receivedEvent, out handler))
                return handler;
            return null;
        }
    }
}
