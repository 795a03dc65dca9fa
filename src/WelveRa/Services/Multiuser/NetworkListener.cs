/*
 * Collects the latest state of every device in the same case whose model name differs from this
 * one. A listener thread polls a UDP socket, checks length and header, and drops packets carrying
 * its own device name. It then updates or creates a record keyed by sender address, timestamp
 * field and device name; a disconnect packet removes that record. A cleanup thread removes records
 * that go unrefreshed past the timeout, and callers read snapshots through GetAvatarContainers.
 * Every access to the record dictionary takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    /// <summary>
    /// Receives and parses client udp data.
    /// </summary>
    public class NetworkListener
    {
        private readonly int _broadcastPort;
        private readonly string _headerString;
        private readonly string _deviceName;
        private Thread _listenerThread;
        private Thread _cleanupThread;
        private UdpClient _listenerClient;
        private string _caseName;
        private bool _isRunning;
        private readonly object _serverListLock = new object();
        /// <summary>
        /// Shared between the listener thread, the cleanup thread and callers; guarded by
        /// _serverListLock.
        /// </summary>
        private readonly Dictionary<string, AvatarDataContainer> _avatarDataDict = new Dictionary<string, AvatarDataContainer>();

        public NetworkListener(int broadcastPort, string headerString)
        {
            _broadcastPort = broadcastPort;
            _headerString = headerString;
            // This device's own model name, compared with each packet's sender name to drop its
            // own broadcasts.
            _deviceName = NetUtility.GetDeviceName();
        }

        public AvatarDataContainer[] GetAvatarContainers()
        {
            lock (_serverListLock)
            {
                // Returns a copied array so callers can iterate without the lock. The records
                // themselves are shared, and the listener thread may update their fields
                // meanwhile.
                return _avatarDataDict.Values.ToArray();
            }
        }

        /// <summary>
        /// Starts receiving broadcast data on new thread.
        /// </summary>
        public void StartListening(string caseName)
        {
            _caseName = caseName;
            _isRunning = true;
            _listenerThread = new Thread(ListenerThread);
            _cleanupThread = new Thread(CleanupThread);
            // The port is bound here on the caller's thread, so a port already in use throws from
            // StartListening before either thread starts.
            _listenerClient = new UdpClient(_broadcastPort);

            _listenerThread.Start();
            _cleanupThread.Start();
        }

        public void StopListening()
        {                               
            try
            {
                if (_listenerThread != null)
                {
                    _listenerThread.Abort();
                    // Waits up to one second for the listener thread to end after the abort
                    // request.
                    if (!_listenerThread.Join(1000))
                    {
                        UnityEngine.Debug.LogError("Failed to stop listener thread.");
                    }             
                }                         
            }
            catch (Exception) { }          
            _isRunning = false;
            // Where Thread.Abort is not supported the loop ends on the flag; a started thread is
            // waited for so that its socket is not closed under it.
            if (_listenerThread != null && _listenerThread.IsAlive) _listenerThread.Join(1000);
            _listenerThread = null;

            try
            {
                if (_listenerClient != null)
                {               
                    _listenerClient.Close();    
                }                
            }
            catch (Exception) { }
            _listenerClient = null;

            try
            {
                if (_cleanupThread != null)
                {
                    _cleanupThread.Abort();
                    // Cleanup sleeps in 2-second steps, so without Abort it may take longer than
                    // this one-second wait to see the cleared flag.
                    if (!_cleanupThread.Join(1000))
                    {
                        UnityEngine.Debug.LogError("Failed to stop clean-up thread.");
                    }
                }
            }
            catch (Exception) { }
            _cleanupThread = null;

            lock (_serverListLock)
            {
                // Clearing means a later StartListening begins with no stale senders.
                _avatarDataDict.Clear();
            }          
        }

        private void ListenerThread()
        {
            // IPAddress.Any only seeds Receive, which overwrites it with each datagram's sender.
            var endPoint = new IPEndPoint(IPAddress.Any, _broadcastPort);

            while (_isRunning)
            {
                try
                {
                    // Polls instead of blocking: Receive is called only once at least a header's
                    // worth of bytes is queued, and the 10 ms sleep keeps the loop checking
                    // _isRunning.
                    if (_listenerClient.Available < _headerString.Length)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                } catch (ThreadAbortException)
                {
                    continue;
                }

                var dataBytes = _listenerClient.Receive(ref endPoint);
                // The same total as the broadcaster's buffer. Shorter datagrams are dropped;
                // longer ones are accepted and their extra bytes ignored.
                int expectedLength = _headerString.Length + NetUtility.IntLength
                    + NetUtility.MaxStringLength * 3
                    + NetUtility.Vector3Length
                    + NetUtility.QuaternionLength
                    + NetUtility.BoolLength;
                if (dataBytes.Length >= expectedLength)
                {
                    string headerRead = Encoding.ASCII.GetString(dataBytes, 0, _headerString.Length);
                    if (headerRead == _headerString)
                    {
                        var timestampBytes = new byte[NetUtility.IntLength];
                        Array.Copy(dataBytes, _headerString.Length, timestampBytes, 0, NetUtility.IntLength);

                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(timestampBytes);
                        }

                        string senderIp = endPoint.Address.ToString();
                        // Reversed from big-endian to host order; NetworkBroadcaster always sends
                        // 0 here.
                        int timestamp = BitConverter.ToInt32(timestampBytes, 0);

                        int offset = _headerString.Length + NetUtility.IntLength;

                        // Sender device name
                        string deviceName = NetUtility.ParseString(dataBytes, offset);
                        if (deviceName.Equals(_deviceName)) // the sender is this device, discard it
                        {
                            continue;
                        }

                        offset += NetUtility.MaxStringLength;

                        // Case name
                        string caseName = NetUtility.ParseString(dataBytes, offset);

                        lock (_serverListLock)
                        {
                            string keyName = senderIp + ":" + timestamp + "-" + deviceName;

                            // A disconnect for a key with no record falls through to the case
                            // check below.
                            if (caseName.Equals(NetworkConsts.DISCONNECT_MESSAGE) && _avatarDataDict.ContainsKey(keyName))
                            {
                                _avatarDataDict.Remove(keyName);
                                continue;
                            }

                            // Packets for other cases are ignored, and no record is created for
                            // them.
                            if (!caseName.Equals(_caseName))
                            {
                                continue;
                            }

                            offset += NetUtility.MaxStringLength;

                            // Username
                            string userName = NetUtility.ParseString(dataBytes, offset);

                            offset += NetUtility.MaxStringLength;

                            // Position
                            Vector3 pos = NetUtility.ParseVector3(dataBytes, offset);

                            offset += NetUtility.Vector3Length;

                            // Rotation
                            Quaternion rot = NetUtility.ParseQuaternion(dataBytes, offset);

                            offset += NetUtility.QuaternionLength;

                            // Pointer State
                            bool pointerState = NetUtility.ParseBool(dataBytes, offset);

                            AvatarDataContainer container;
                            
                            bool contains = _avatarDataDict.TryGetValue(keyName, out container);
                            if (contains)
                            {
                                // Stored as a file time; the cleanup thread compares it with
                                // DateTime.UtcNow.
                                container.LastUpdatedTimestamp = DateTime.Now.ToFileTimeUtc();
                            } else
                            {
                                container = new AvatarDataContainer();
                                container.Key = keyName;
                                container.LastUpdatedTimestamp = DateTime.Now.ToFileTimeUtc();
                                _avatarDataDict.Add(keyName, container);
                            }

                            // Fields are overwritten in place on the shared record, so a snapshot
                            // array taken earlier sees the new values.
                            container.CaseName = caseName;
                            container.UserName = userName;
                            container.Position = pos;
                            container.Rotation = rot;
                            container.PointerState = pointerState;
                        }                                         
                    }
                }
            }
        }

        private void CleanupThread()
        {
            while (_isRunning)
            {
                // Takes a snapshot (which locks on its own), then relocks to remove. Removing
                // while enumerating the dictionary itself would throw.
                var containers = GetAvatarContainers();
                DateTime now = DateTime.UtcNow;
                
                lock (_serverListLock)
                {
                    foreach (var container in containers)
                    {
                        DateTime lastTime = DateTime.FromFileTimeUtc(container.LastUpdatedTimestamp);
                        // A record is dropped once its age passes TIMEOUT_IN_SECONDS. Sweeps run
                        // every 2 s, so removal can trail the timeout by up to about 2 s.
                        if ((now - lastTime).TotalSeconds > NetworkConsts.TIMEOUT_IN_SECONDS)
                        {
                            _avatarDataDict.Remove(container.Key);
                        }
                    }
                }

                try
                {
                    // Two seconds between sweeps; an abort during the sleep is caught, so the loop
                    // can re-check _isRunning.
                    Thread.Sleep(2000);
                } catch (ThreadAbortException)
                {
                    // Let the thread close.
                }              
            }
        }
    }
}
