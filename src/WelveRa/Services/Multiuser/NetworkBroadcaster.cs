/*
 * Sends the local avatar's state as one UDP broadcast datagram per call. A fixed prefix is built
 * once in the constructor: the header, a 4-byte big-endian timestamp field and this device's model
 * name. Each send clears a reused buffer, copies in that prefix, then appends case name, user
 * name, position, rotation and pointer state at fixed offsets. This layout and order must match
 * what NetworkListener parses.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    public class NetworkBroadcaster
    {
        /// <summary>
        /// The limited broadcast address; it is public static, so it can be changed before sending.
        /// </summary>
        public static string BroadcastAddress = "255.255.255.255";
        private readonly Socket _socket;
        private byte[] _fixedValuesBytes;
        private byte[] _broadcastBuffer;

        public NetworkBroadcaster()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Broadcast permission must be granted before SendTo can target a broadcast address.
            _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            _socket.EnableBroadcast = true;
            AllocateBuffer();
        }

        private void AllocateBuffer()
        {
            _fixedValuesBytes = new byte[NetworkConsts.HEADER.Length + NetUtility.IntLength + NetUtility.MaxStringLength];
            // Size is header + 4 + 3 × 32 + 12 + 16 + 1; with a 4-byte header, for example, that
            // gives 133 bytes.
            _broadcastBuffer = new byte[NetworkConsts.HEADER.Length + NetUtility.IntLength + NetUtility.MaxStringLength * 3
                + NetUtility.Vector3Length + NetUtility.QuaternionLength + NetUtility.BoolLength];         

            try
            {
                Array.Copy(Encoding.ASCII.GetBytes(NetworkConsts.HEADER), 0, _fixedValuesBytes, 0, NetworkConsts.HEADER.Length);

                // The timestamp field is written as 0 and reversed to big-endian, matching the
                // reversal NetworkListener applies.
                var timeStampBytes = BitConverter.GetBytes(0);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(timeStampBytes);
                }
                int offset = NetworkConsts.HEADER.Length;
                Array.Copy(timeStampBytes, 0, _fixedValuesBytes, offset, NetUtility.IntLength);
                offset += NetUtility.IntLength;
                // If anything here throws, such as the device-name lookup, it is logged and the
                // device-name bytes stay zero.
                Array.Copy(NetUtility.SerializeString(NetUtility.GetDeviceName()), 0, _fixedValuesBytes, offset, NetUtility.MaxStringLength);
            } catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + e.StackTrace);
            }
        }

        public void BroadcastMessage(string caseName, string userName, Vector3 position, Quaternion rotation, bool pointerState)
        {
            FillBroadcastBuffer(caseName, userName, position,rotation, pointerState);

            // Parsed on every send, so a changed BroadcastAddress takes effect at once.
            var broadcastAddress = IPAddress.Parse(BroadcastAddress);
            var endPoint = new IPEndPoint(broadcastAddress, NetworkConsts.BROADCAST_PORT);
            
            try
            {
                _socket.SendTo(_broadcastBuffer, endPoint);
            }
            catch (SocketException se)
            {
                var error = (SocketError)se.ErrorCode;
                // Network-unreachable errors are dropped without logging; other socket errors are
                // logged, and that message is lost.
                if (error == SocketError.NetworkUnreachable)
                {
                    return;               
                }

                UnityEngine.Debug.Log("SocketException se " + se.ErrorCode.ToString() + "\n" + se.Message);
            }            
        }

        private void FillBroadcastBuffer(string caseName, string userName, Vector3 position, Quaternion rotation, bool pointerState)
        {
            try
            {
                // Clearing first means a failure partway leaves the remaining bytes zeroed, not
                // holding the previous message's values.
                Array.Clear(_broadcastBuffer, 0, _broadcastBuffer.Length);
                Array.Copy(_fixedValuesBytes, 0, _broadcastBuffer, 0, _fixedValuesBytes.Length);
                int startIndex = _fixedValuesBytes.Length;

                // Data
                byte[] caseNameBytes = NetUtility.SerializeString(caseName);
                Array.Copy(caseNameBytes, 0, _broadcastBuffer, startIndex, NetUtility.MaxStringLength);
                startIndex += NetUtility.MaxStringLength;

                // A null user name becomes empty, which serializes as 32 zero bytes.
                if (userName == null)
                {
                    userName = string.Empty;
                }

                // Username
                byte[] usernameBytes = NetUtility.SerializeString(userName);
                Array.Copy(usernameBytes, 0, _broadcastBuffer, startIndex, NetUtility.MaxStringLength);
                startIndex += NetUtility.MaxStringLength;

                // Position and rotation
                byte[] posBytes = NetUtility.SerializeVector3(position);
                Array.Copy(posBytes, 0, _broadcastBuffer, startIndex, NetUtility.Vector3Length);
                startIndex += NetUtility.Vector3Length;

                byte[] rotBytes = NetUtility.SerializeQuaternion(rotation);
                Array.Copy(rotBytes, 0, _broadcastBuffer, startIndex, NetUtility.QuaternionLength);
                startIndex += NetUtility.QuaternionLength;

                // Pointer State
                byte[] pointerBytes = NetUtility.SerializeBool(pointerState);
                // Pointer state lands in the last byte. Any exception is logged, and
                // BroadcastMessage still sends the partly filled buffer.
                Array.Copy(pointerBytes, 0, _broadcastBuffer, startIndex, NetUtility.BoolLength);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + e.StackTrace);
            }
        }
    }
}
