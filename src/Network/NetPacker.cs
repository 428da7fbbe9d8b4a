/*
 * Applies a repeating-key XOR to message bytes while a session key is held. While the key is null,
 * which Clear restores, data passes through unchanged. Pack encodes outgoing bytes in place after
 * a four-byte prefix and flags them; Unpack decodes the data of a received MessageData in place.
 */
using Network.Messages;
using System.Collections.Generic;

namespace Network
{
    /// <summary>
    /// 加密解密只加密data部分。
    /// 断言Movement/Bullet不会继承自数据结构；断言id占2字节；
    /// 断言net message不会占用大量的内存（4桢，约64 K）。
    /// </summary>
    class NetPacker
    {
        private byte[] m_sessionKey;
        
        public NetPacker()
        {

        }

        public void Initialize()
        {

        }

        public void Uninitialize()
        {
        }

        public void Clear()
        {
            m_sessionKey = null;
        }

        //================拓展逻辑================
        // -附加逻辑：接收网络异步消息，在此响应
        public void _OnGS2U_SessionKey(BaseMessage msg)
        {

        }

        //================公共接口================
        public KeyValuePair<byte[],int> Pack(byte[] data, int len)
        {
            if (m_sessionKey != null && data != null)
            {
                return Encode(data, len);
            }
            else
            {
                return new KeyValuePair<byte[], int>(data, len);
            }
        }

        public MessageData Unpack(MessageData msg)
        {
            if (m_sessionKey != null)
            {
                msg.data = this.Decode(msg.data, (int)msg.dataSize);
            }
            return msg;
        }

        //================private================
        private byte[] Decode(byte[] data, int len)
        {
            // XOR is its own inverse. Here the key starts at data[0], unlike Encode, and covers
            // len bytes of the caller's array.
            if (data == null) return data;
            int keyLength = m_sessionKey.Length;
            for (int i = 0, iMax= len; i < iMax; ++i)
            {
                byte ele = m_sessionKey[i % keyLength];
                data[i] ^= ele;
            }
            return data;
        }

        /// <summary>
        /// Bytes from index 4 on are XORed with the key starting at key[0], so with a three-byte
        /// key, byte 7 uses key[0] again. The top bit of the first 32-bit word, in native order, is
        /// then set as a marker. Buffers of four bytes or fewer are returned untouched and
        /// unflagged.
        /// </summary>
        private unsafe KeyValuePair<byte[], int>  Encode(byte[] data, int len)
        {
            if (len <= 4) return new KeyValuePair<byte[], int>(data, len);
            int keyLength = m_sessionKey.Length;
            int j = 0;
            for (int i = 4; i < len; ++i, ++j)
            {
                byte ele = m_sessionKey[j % keyLength];
                data[i] ^= ele;
            }
            fixed (byte* p = data)
            {
                uint* ip = (uint*)p;
                ip[0] |= 0x80000000u;
            }

            return new KeyValuePair<byte[], int>(data, len);
        }
    }

}
