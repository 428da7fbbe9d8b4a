/*
 * Writes fixed-size numbers by storing each value through a pointer into one reusable buffer in
 * native byte order, then passing its first 2, 4 or 8 bytes to the base byte-array Write.
 */
using System;
using System.IO;
using System.Text;

namespace Network
{
	public class FastBinaryWriter : BinaryWriter
	{
		private byte[] m_buffer = new byte[32];

		public FastBinaryWriter(Stream input) : base(input)
		{
		}

		public FastBinaryWriter(Stream input, Encoding encoding) : base(input, encoding)
		{
		}

		public unsafe override void Write(double value)
		{
			// Pinning keeps the array in place while the value's bytes are written through the
			// pointer.
			fixed (Byte* pBuf = m_buffer)
				*(Double*)pBuf = value;
			base.Write(m_buffer, 0, 8);
		}

		public unsafe override void Write(float value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(Single*)pBuf = value;
			base.Write(m_buffer, 0, 4);
		}

		public unsafe override void Write(int value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(Int32*)pBuf = value;
			base.Write(m_buffer, 0, 4);
		}

		public unsafe override void Write(long value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(Int64*)pBuf = value;
			base.Write(m_buffer, 0, 8);
		}

		public unsafe override void Write(short value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(Int16*)pBuf = value;
			base.Write(m_buffer, 0, 2);
		}

		public unsafe override void Write(uint value)
		{
			// Casting to the same-sized signed type keeps the bit pattern, so 4294967295 is stored
			// as -1, the same four 0xFF bytes.
			fixed (Byte* pBuf = m_buffer)
				*(Int32*)pBuf = (Int32)value;
			base.Write(m_buffer, 0, 4);
		}

		public unsafe override void Write(ulong value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(Int64*)pBuf = (Int64)value;
			base.Write(m_buffer, 0, 8);
		}

		public unsafe override void Write(ushort value)
		{
			fixed (Byte* pBuf = m_buffer)
				*(UInt16*)pBuf = value;
			base.Write(m_buffer, 0, 2);
		}
	}
}
