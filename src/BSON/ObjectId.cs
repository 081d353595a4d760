/*
 * Defines a 12-byte identifier with a fixed layout: a 4-byte seconds timestamp, a 3-byte machine
 * value, a 2-byte process value and a 3-byte counter. The nested Helper computes the machine and
 * process values once, and it keeps a shared counter that Generate advances under a lock. ToString
 * and FromHexString convert to and from a 24-character hex form. Serialize and Deserialize write
 * and read the same 12 bytes, with the timestamp and process value little-endian, through a rented
 * pooled buffer. Equality, the == and != operators and the hash all compare the four fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BSON
{
// from C , we have union way , but not .net way.In order to reduce GC and alloc, we use struct.
	[StructLayout(LayoutKind.Explicit, Size=12)]
	public struct ObjectId : IEquatable<ObjectId>
    {
        #region private static fields

        internal static class Helper
        {
            /// <summary>
            /// Computed once, when Helper is first used, so every identifier generated by this
            /// process shares the same machine and process values.
            /// </summary>
            internal static readonly int machineHash = GetMachineHash();
            internal static readonly short processId = GetProcessId();
            static readonly object counterLock = new object();
            /// <summary>
            /// Starts at a random point masked to 24 bits, so that separate processes are less
            /// likely to begin at the same counter.
            /// </summary>
            static int counter = new Random().Next() & int24Mask;

            static int GetMachineHash()
            {
                // Uses the first interface that is up and has a hardware address of at least 6 bytes. With none, the machine part is 0.
                var networkInterface = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.GetPhysicalAddress().GetAddressBytes().Length >= 6).FirstOrDefault();
                if (networkInterface == null)
                {
                    return 0;
                }
                var bytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                // Folds six hardware-address bytes into 24 bits by XOR-ing pairs; for example,
                // bytes 00 1A 2B 3C 4D 5E give 0x1A, 0x17 and 0x13, which is 0x1A1713.
                return ((bytes[0] ^ bytes[1]) << 16) | ((bytes[2] ^ bytes[3]) << 8) | (bytes[4] ^ bytes[5]);
            }

            static short GetProcessId()
            {
                var processId = Process.GetCurrentProcess().Id;
                // XORs the high 16 bits into the low 16 and keeps the low half; for example, id
                // 0x00012345 gives 0x00012344, which casts to 0x2344.
                return (short)((processId >> 16) ^ processId);
            }

            /// <summary>
            /// The lock lets concurrent callers each move the counter one step, wrapping from
            /// 0xFFFFFF back to 0; the caller gets the value after the step.
            /// </summary>
            internal static int GetNextCounterValue()
            {
                lock (counterLock)
                {
                    int counterValue = counter;
                    counter = (counter + 1) & int24Mask;
                    return counter;
                }
            }

            internal static int Epoch
            {
                // Whole seconds since 1970-01-01 UTC, with the fraction dropped by the integer
                // division of ticks.
                get { return (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks / TimeSpan.TicksPerSecond); }
            }
        }
		#endregion

		const int int24Mask = 0x00FFFFFF;

        /// <summary>
        /// Explicit offsets pack the fields with no padding: bytes 0-3 hold the timestamp, and the
        /// next fields start at offsets 4, 7 and 9.
        /// </summary>
        [FieldOffset(0)]
        int ep;

        [FieldOffset(4)]
        UInt24 mi;

        /// <summary>
        /// Starts at offset 7, so it is not aligned to 2 bytes; it sits between the two 3-byte
        /// fields.
        /// </summary>
        [FieldOffset(7)]
        short pi;

        [FieldOffset(9)]
        UInt24 cn;

		// the order here is important
		// should be 4 byte epoch,3 byte identifier,2 byte pid, 3 byte increment

		// 1
		public int Epoch
        {
            get
            {
                return ep;
            }

            set
            {
                ep = value;
            }
        }

        // 2
        public int MachineIdentifier
        {
            get
            {
                return (int)mi;
            }

            set
            {
                mi = (UInt24)value;
            }
        }

        // 3
        public short ProcessIdentifier
        {
            get
            {
                return pi;
            }

            set
            {
                pi = value;
            }
        }

        //4
        public int Counter
        {
            get
            {
                return (int)cn;
            }

            set
            {
                cn = (UInt24)value;
            }
        }

        public override string ToString()
        {
            // Produces 24 hex characters, 8 + 6 + 4 + 6, in the same field order that
            // FromHexString slices.
            return string.Format("{0:X8}{1:X6}{2:X4}{3:X6}", this.ep, MachineIdentifier, pi, Counter);
        }

        #region IEquatable<ObjectId> Members

        public override bool Equals(object obj)
        {
            if (obj is ObjectId)
            {
                return Equals((ObjectId)obj);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(ObjectId other)
        {
			return this.ep == other.ep
				&& this.mi == other.mi
				&& this.pi == other.pi
				&& this.cn == other.cn;
        }

        /// <summary>
        /// Mixes the four fields in a fixed order with multiplier 17, so equal identifiers always
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 23;
            hash = hash * 17 + this.ep.GetHashCode();
            hash = hash * 17 + MachineIdentifier.GetHashCode();
            hash = hash * 17 + this.pi.GetHashCode();
            hash = hash * 17 + Counter.GetHashCode();
            return hash;
        }

        public static ObjectId Generate()
        {
            return new ObjectId()
            {
                Epoch = Helper.Epoch,
                MachineIdentifier = Helper.machineHash,
                ProcessIdentifier = Helper.processId,
                Counter = Helper.GetNextCounterValue()
            };
        }
        #endregion
        /// <summary>
        /// create objectId with string 'hexString'
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static ObjectId FromHexString(string hexString)
        {
            if (string.IsNullOrEmpty(hexString) || hexString.Length < 12)
            {
                throw new ArgumentException("Input format invalid");
            }

            // Reads characters 0-7 as the timestamp, 8-13 as the machine value, 14-17 as the
            // process value and 18-23 as the counter, the layout ToString produces.
            return new ObjectId()
            {
                Epoch = int.Parse(hexString.Substring(0, 8), NumberStyles.HexNumber),
                MachineIdentifier = int.Parse(hexString.Substring(8, 6), NumberStyles.HexNumber),
                ProcessIdentifier = short.Parse(hexString.Substring(14, 4), NumberStyles.HexNumber),
                Counter = int.Parse(hexString.Substring(18, 6), NumberStyles.HexNumber)
            };
        }
		#region serialization methods
		/// <summary>
		/// This is a key method for ObjsectId.It read data from stream to build a ObjectId.
		/// </summary>
		/// <param name="stream">if some one use c#  to access bson  data file .He can find every data bson file is build format: bson_size +seris +bson_size + series.
		/// since ObjsectId is mixed with string, we must pass a stream instance</param>
		/// <returns></returns>
		internal static ObjectId Deserialize(Stream stream)
        {
            byte[] array = null;
            try
            {
                array = ObjectPools.ArrayPool.Rent<byte>(12, false);

                // A short read fails instead of building an identifier from leftover pooled bytes.
                if (stream.Read(array, 0, 12) < 12)
                    throw new EndOfStreamException();

                return new ObjectId()
                {
                    Epoch = array[3] << 24 | array[2] << 16 | array[1] << 8 | array[0],
                    mi = new UInt24(array[4], array[5], array[6]),
                    ProcessIdentifier = (short)(array[8] << 8 | array[7]),
                    cn = new UInt24(array[9], array[10], array[11])
                };
            }
            finally
            {
                // Runs on both success and exception, so the rented buffer goes back to the pool
                // either way.
                ObjectPools.ArrayPool.Return<byte>(array, false, false);
            }
        }

        /// <summary>
        /// push ObjectId to stream buffer
        /// </summary>
        /// <param name="stream">be cautious! this stream is the same as Deserialize</param>
		internal void Serialize(Stream stream)
		{
			byte[] array = null;
			try
			{
				array = ObjectPools.ArrayPool.Rent<byte>(12, false);
				// Writes the timestamp low byte first, mirroring the decode in Deserialize.
				array[0] = (byte)(ep & 255);
				array[1] = (byte)(ep >> 8 & 255);
				array[2] = (byte)(ep >> 16 & 255);
				array[3] = (byte)(ep >> 24 & 255);
				array[4] = mi.b1;
				array[5] = mi.b2;
				array[6] = mi.b3;
				array[7] = (byte)(pi & 255);
				array[8] = (byte)(pi >> 8 & 255);
				array[9] = cn.b1;
				array[10] = cn.b2;
				array[11] = cn.b3;
				stream.Write(array, 0, 12);
				// Flushes right after each 12-byte write, so the bytes reach the underlying stream
				// before the method returns.
				stream.Flush();
			}
			finally
			{
				ObjectPools.ArrayPool.Return<byte>(array, false, false);
			}
		}
		#endregion

		#region operators methods
		public static bool operator ==(ObjectId lhs, ObjectId rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(ObjectId lhs, ObjectId rhs)
        {
            return !lhs.Equals(rhs);
        }
		#endregion

	}
}
