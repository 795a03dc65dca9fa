/*
 * Fixed-size binary encoders and decoders for broadcast packet fields, plus the device model
 * lookup used to tell senders apart. Each serializer emits exactly the length of its constant, and
 * each parser reads that many bytes from a start index, so both sides must use the same field
 * order.
 */
using System;
using System.Text;
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    public static class NetUtility
    {
        public const int MaxStringLength = 32;
        public const int BoolLength = 1;
        public const int IntLength = 4;
        public const int FloatLength = 4;
        /// <summary>
        /// Three 4-byte floats; the quaternion adds a fourth.
        /// </summary>
        public const int Vector3Length = 12;
        public const int QuaternionLength = 16;

        public static byte[] SerializeVector3(Vector3 vector)
        {
            var bytes = new byte[Vector3Length];
            // BitConverter uses the machine's byte order, and floats are not reordered, unlike the
            // timestamp field in NetworkBroadcaster.
            Array.Copy(BitConverter.GetBytes(vector.x), 0, bytes, 0, 4);
            Array.Copy(BitConverter.GetBytes(vector.y), 0, bytes, 4, 4);
            Array.Copy(BitConverter.GetBytes(vector.z), 0, bytes, 8, 4);
            return bytes;
        }

        public static Vector3 ParseVector3(byte[] bytes, int startIndex)
        {
            var x = BitConverter.ToSingle(bytes, startIndex);
            var y = BitConverter.ToSingle(bytes, startIndex + 4);
            var z = BitConverter.ToSingle(bytes, startIndex + 8);
            return new Vector3(x, y, z);
        }

        public static byte[] SerializeQuaternion(Quaternion quaternion)
        {
            var bytes = new byte[QuaternionLength];            
            Array.Copy(BitConverter.GetBytes(quaternion.x), 0, bytes, 0, 4);
            Array.Copy(BitConverter.GetBytes(quaternion.y), 0, bytes, 4, 4);
            Array.Copy(BitConverter.GetBytes(quaternion.z), 0, bytes, 8, 4);
            // Offset 12 equals Vector3Length, which is the fourth 4-byte slot.
            Array.Copy(BitConverter.GetBytes(quaternion.w), 0, bytes, Vector3Length, 4);
            return bytes;
        }

        public static Quaternion ParseQuaternion(byte[] bytes, int startIndex)
        {
            var x = BitConverter.ToSingle(bytes, startIndex);
            var y = BitConverter.ToSingle(bytes, startIndex + 4);
            var z = BitConverter.ToSingle(bytes, startIndex + 8);
            var w = BitConverter.ToSingle(bytes, startIndex + Vector3Length);
            return new Quaternion(x, y, z, w);
        }


        public static byte[] SerializeString(string str)
        {
            // Every string takes exactly 32 bytes. Longer ones are cut to 32 characters; shorter
            // ones are zero-padded, so "abc" becomes 3 bytes followed by 29 zeros.
            var bytes = new byte[MaxStringLength];
            if (str.Length > MaxStringLength)
            {
                str = str.Substring(0, MaxStringLength);
            }
            Array.Copy(Encoding.ASCII.GetBytes(str), 0, bytes, 0, str.Length);
            return bytes;
        }

        public static string ParseString(byte[] bytes, int startIndex)
        {
            // Trailing zero padding is trimmed, so an empty string round-trips as empty.
            return Encoding.ASCII.GetString(bytes, startIndex, MaxStringLength).TrimEnd('\0');
        }

        public static byte[] SerializeBool(bool b)
        {
            // BitConverter writes a bool as one byte, which matches BoolLength.
            return BitConverter.GetBytes(b);
        }

        public static bool ParseBool(byte[] bytes, int startIndex)
        {
            return BitConverter.ToBoolean(bytes, startIndex);
        }

        public static string GetDeviceName()
        {
            // Reads android.os.Build.MODEL through Unity's Java bridge. This model name is what
            // receivers compare to drop their own packets.
            AndroidJavaObject device = new AndroidJavaObject("android.os.Build");
            return device.GetStatic<string>("MODEL");
        }
    }
}
