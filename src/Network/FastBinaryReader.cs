/*
 * Reads fixed-size numbers from a stream by copying 2, 4 or 8 bytes into one reusable buffer and
 * reinterpreting them through a pointer in the machine's native byte order.
 */
using System;
using System.IO;
using System.Text;

namespace Network
{
	public class FastBinaryReader : BinaryReader
	{
		/// <summary>
		/// Scratch space shared by every read; only the first 8 bytes are used, and each call
		/// overwrites what the previous one left.
		/// </summary>
		private byte[] m_buffer = new byte[32];

		public FastBinaryReader(Stream input) : base(input)
		{
		}

		public FastBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
		{
		}

		public unsafe override double ReadDouble()
		{
			base.Read(m_buffer, 0, 8);
			// fixed pins the array so the garbage collector cannot move it while the pointer is
			// dereferenced; the cast takes the first 8 bytes as one double.
			fixed (Byte* pBuf = m_buffer)
				return *(Double*)pBuf;
		}

		public unsafe override short ReadInt16()
		{
			base.Read(m_buffer, 0, 2);
			fixed (Byte* pBuf = m_buffer)
				return *(Int16*)pBuf;
		}

		public unsafe override int ReadInt32()
		{
			base.Read(m_buffer, 0, 4);
			fixed (Byte* pBuf = m_buffer)
				return *(Int32*)pBuf;
		}

		public unsafe override long ReadInt64()
		{
			base.Read(m_buffer, 0, 8);
			fixed (Byte* pBuf = m_buffer)
				return *(Int64*)pBuf;
		}

		public unsafe override float ReadSingle()
		{
			base.Read(m_buffer, 0, 4);
			fixed (Byte* pBuf = m_buffer)
				return *(Single*)pBuf;
		}

		public unsafe override ushort ReadUInt16()
		{
			base.Read(m_buffer, 0, 2);
			fixed (Byte* pBuf = m_buffer)
				return *(UInt16*)pBuf;
		}

		public unsafe override uint ReadUInt32()
		{
			base.Read(m_buffer, 0, 4);
			fixed (Byte* pBuf = m_buffer)
				return *(UInt32*)pBuf;
		}

		public unsafe override ulong ReadUInt64()
		{
			base.Read(m_buffer, 0, 8);
			fixed (Byte* pBuf = m_buffer)
				return *(UInt64*)pBuf;
		}
	}
}
