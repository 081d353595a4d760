/*
 * Packs a 24-bit unsigned value into exactly three bytes with no padding, so the struct can be
 * laid out byte for byte; it converts to and from int and compares byte by byte.
 */
using System.Runtime.InteropServices;

namespace BSON
{
    // A 3-byte unsigned integer, little-endian (b1 lowest), for the fields of ObjectId.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct UInt24
    {
        public byte b1;
        public byte b2;
        public byte b3;

        public UInt24(byte b1, byte b2, byte b3)
        {
            this.b1 = b1;
            this.b2 = b2;
            this.b3 = b3;
        }

        // Keeps the low 24 bits.
        public static explicit operator UInt24(int value)
        {
            return new UInt24((byte)value, (byte)(value >> 8), (byte)(value >> 16));
        }

        public static explicit operator int(UInt24 value)
        {
            // Puts b1 in bits 0-7, b2 in 8-15 and b3 in 16-23, so the result is 0 to 16777215; for
            // example, casting -1 in gives back 16777215.
            return value.b1 | value.b2 << 8 | value.b3 << 16;
        }

        public static bool operator ==(UInt24 lhs, UInt24 rhs)
        {
            return lhs.b1 == rhs.b1 && lhs.b2 == rhs.b2 && lhs.b3 == rhs.b3;
        }

        public static bool operator !=(UInt24 lhs, UInt24 rhs)
        {
            return !(lhs == rhs);
        }
    }
}
