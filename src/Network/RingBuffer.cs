/*
 * A growable circular byte queue: Write appends at _tail and Read removes from _head, both indices
 * wrap at the buffer end, and Length counts the stored bytes. When a write would overflow,
 * Capacity reallocates and unwraps the contents to the start. Emptying the queue through Read or
 * Clear puts both indices back at 0, so an empty buffer always starts at index 0.
 */
using System;

namespace Network
{
    /// <summary>
    /// 线程不安全。外部自行保证。
    /// </summary>
    internal sealed class RingBuffer
    {
        /// <summary>
        /// When _head equals _tail the queue is either empty (both are then 0) or full; Length
        /// tells the two apart.
        /// </summary>
        private int _head;
        private int _tail;
        private byte[] _buffer;

        /// <summary>
        /// 可用缓冲区的大小。
        /// </summary>
        public int Length { get; private set; }

        public RingBuffer(int capacity)
        {
            this._buffer = new byte[capacity];
        }

        /// <summary>
        /// 从头节点往后面获取数据的字节。
        /// </summary>
        public byte this[int index] => this._head + index >= this._buffer.Length ? this._buffer[this._head + index - this._buffer.Length] : this._buffer[this._head + index];


        /// <summary>
        /// 缓冲区的容量。
        /// </summary>
        public int Capacity
        {
            get
            {
                return this._buffer.Length;
            }
            // Copies the stored bytes to the front of the new array. They go as one block when
            // they lie between head and tail; otherwise the part from head to the end is copied
            // first, then the part from 0 to tail. That second branch also covers a full buffer
            // where head equals tail.
            set
            {
                if (value != _buffer.Length)
                {
                    byte[] newBuffer = new byte[value];
                    if (Length > 0)
                    {
                        if (this._head < this._tail)
                        {
                            Buffer.BlockCopy(this._buffer, this._head, newBuffer, 0, this.Length);
                        }
                        else
                        {
                            Buffer.BlockCopy(this._buffer, this._head, newBuffer, 0, this._buffer.Length - this._head);
                            Buffer.BlockCopy(this._buffer, 0, newBuffer, this._buffer.Length - this._head, this._tail);
                        }
                    }
                    _head = 0;
                    _tail = this.Length;
                    this._buffer = newBuffer;
                }
            }
        }

        /// <summary>
        /// 写入数据 
        /// </summary>
        /// <param name="buffer">写入的数据</param>
        /// <param name="size">写入的数据大小</param>
        public void Write(byte[] buffer ,int size)
        {
            if (size == 0)  return;

            // Copies only from the start of buffer, and never more than it holds.
            size = Math.Min(size, buffer.Length);

            if (Length + size > this._buffer.Length)
            {
                int valRound = Length + size;
                // Rounds the needed size up to a multiple of 4: Length 10 plus size 7 needs 17,
                // which becomes 20.
                valRound = valRound + 3 & -4;
                this.Capacity = valRound;
            }

            // With head before tail, free space runs from tail to the end and then wraps to 0.
            // Otherwise it is one block from tail up to head, which includes the empty case where
            // both are 0.
            if (this._head < this._tail)
            {
                int num = this._buffer.Length - this._tail;
                if (num >= size)
                {
                    Buffer.BlockCopy(buffer, 0, this._buffer, this._tail, size);
                }
                else
                {
                    Buffer.BlockCopy(buffer, 0, this._buffer, this._tail, num);
                    Buffer.BlockCopy(buffer, num, this._buffer, 0, size - num);
                }
            }
            else
            {
                Buffer.BlockCopy(buffer, 0, this._buffer, this._tail, size);
            }
            this._tail = (this._tail + size) % this._buffer.Length;
            this.Length += size;
        }

        /// <summary>
        /// 读取字节流数据
        /// </summary>
        /// <param name="buffer">存放读取数据的字节数组</param>
        /// <param name="size">读取的字节数</param>
        /// <returns>如果读取成功，则返回读取的字节数</returns>
        public int Read(byte[] buffer, int size)
        {
            // Size is clamped to the bytes stored and to the target array's length; the return
            // value is the count actually copied.
            if (size > this.Length) size = this.Length;
            if (size == 0) return 0;

            size = Math.Min(size, buffer.Length);

            if (this._head < this._tail)
            {
                Buffer.BlockCopy(this._buffer, this._head, buffer, 0, size);
            }
            else
            {
                int num = this._buffer.Length - this._head;
                if (num >= size)
                {
                    Buffer.BlockCopy(this._buffer, this._head, buffer, 0, size);
                }
                else
                {
                    Buffer.BlockCopy(this._buffer, this._head, buffer, 0, num);
                    Buffer.BlockCopy(this._buffer, 0, buffer, num, size - num);
                }
            }
            this._head = (this._head + size) % this._buffer.Length;
            this.Length -= size;
            if (this.Length == 0)
            {
                //这里将首尾重置为0还是能更高效的节省内存
                this._head = 0;
                this._tail = 0;
            }
            return size;
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public void Clear()
        {
            this._head = 0;
            this._tail = 0;
            this.Length = 0;
        }
    }
}
