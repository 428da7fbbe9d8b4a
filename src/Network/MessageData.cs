/*
 * Parses a received six-byte header into body size, checksum and message id.
 */
using System;

namespace Network
{
    public class MessageData
    {
        public const int HeaderBufferSize = 6;

        public UInt16 id;
        public UInt32 dataSize;

        public UInt32 checkSum;

        public byte[] data = null;

        public int timeStamp;

        public MessageData()
        {

        }

        /// <summary>
        /// The first 32-bit word, in machine byte order, holds the total size in bits 0-21 and the
        /// checksum in bits 22-29; the id is the 16-bit value at offset 4. The size includes the
        /// header, so 0x00400010 gives dataSize 10 and checkSum 1.
        /// </summary>
        public bool FromReceivedBuf(byte[] buf)
        {
            if (buf.Length < MessageData.HeaderBufferSize)
                return false;

            UInt32 srcParam = BitConverter.ToUInt32(buf, 0);
            dataSize = srcParam & 0x3FFFFF;
            checkSum = (srcParam & 0x3FC00000) >> 22;
            id = BitConverter.ToUInt16(buf, MessageData.HeaderBufferSize - sizeof(UInt16));
            dataSize -= HeaderBufferSize;
            return true;
        }
    }
}
