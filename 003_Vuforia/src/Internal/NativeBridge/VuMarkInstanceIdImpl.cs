/*
 * Immutable VuMark instance ID that keeps the raw bytes and numeric value and, at construction,
 * builds a display string for the declared type: ASCII text for STRING, or a hex string with a 0x
 * prefix for BYTE. ToString picks the form that matches DataType.
 */
using System;
using System.Text;

namespace Vuforia.Internal.NativeBridge
{
    internal readonly struct VuMarkInstanceIdImpl : VuMarkInstanceId
    {
        public VuMarkInstanceIdImpl(byte[] buffer, ulong numericValue, InstanceIdType type)
        {
            // The array is stored by reference, so later changes to the caller's array show
            // through Buffer but not through the strings computed here.
            Buffer = buffer;
            NumericValue = numericValue;
            DataType = type;
            StringValue = "";

            if (DataType == InstanceIdType.STRING)
            {
                // Each byte becomes one ASCII character; bytes above 127 decode as '?'.
                StringValue = Encoding.ASCII.GetString(Buffer);
            }

            HexStringValue = "";

            if (DataType == InstanceIdType.BYTE)
            {
                // Swizzle bytes to native order then convert to string:
                var tempBuffer = new byte[Buffer.Length];

                // The copy keeps the reversal from changing the stored Buffer.
                Array.Copy(Buffer, tempBuffer, Buffer.Length);
                // Reversing puts the last byte first, e.g. {0x01, 0x02, 0xAB} becomes "AB-02-01"
                // from BitConverter and then "0xAB0201".
                Array.Reverse(tempBuffer);

                // Convert all the bytes to a hex string with the '-' removed.
                var hexString = BitConverter.ToString(tempBuffer).Replace("-", string.Empty);
                HexStringValue = "0x" + hexString;
            }
        }

        public byte[] Buffer { get; }

        public string HexStringValue { get; }

        public string StringValue { get; }

        public ulong NumericValue { get; }

        public InstanceIdType DataType { get; }

        public override string ToString()
        {
            // The string properties stay empty unless DataType matches them; a type not listed
            // returns "Unknown".
            switch (DataType)
            {
                case InstanceIdType.BYTE:
                    return HexStringValue;
                case InstanceIdType.STRING:
                    return StringValue;
                case InstanceIdType.NUMERIC:
                    return NumericValue.ToString();
                default:
                    return "Unknown";
            }
        }
    }
}
