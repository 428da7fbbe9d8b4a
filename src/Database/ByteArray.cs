/*
 * Serializes table values into a fixed-size byte buffer and reads them back in the same order.
 * Integers use a sign-magnitude variable-length code of one to four bytes. Floats, longs, strings,
 * vectors and arrays are all built on that code, with counts and byte lengths written as prefixes.
 * The text-parsing WriteAs methods turn cell strings into these encodings and treat parts that
 * fail to parse as zero. The data carries no type tags, so each Read_ call must match the Write
 * that produced that spot, and reads and writes share one position.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

namespace Database
{
    public class ByteArray
    {
        //excel内（为了负数方便）
        const int MAX_EXCEL_INT = 134217727;
        /// <summary>
        /// Sized once by the constructor and never grown by any write, so the caller must size it
        /// for everything that will be written.
        /// </summary>
        private byte[] _bt;
        /// <summary>
        /// A public cursor shared by reads and writes. Moving it back lets later writes overwrite
        /// bytes without lowering length.
        /// </summary>
        public int position;
        /// <summary>
        /// High-water mark of written bytes. This, not the buffer size, is what length,
        /// Write(ByteArray) and the bounds check in ReadByteArray use.
        /// </summary>
        private int _length;

        public ByteArray(int len)
        {
            _bt = new byte[len];
            position = 0;
            _length = 0;
        }

        /// <summary>
        /// Loads the whole file, so length covers every byte and reading can start at once.
        /// </summary>
        public ByteArray(string filePath)
        {
            _bt = File.ReadAllBytes(filePath);
            position = 0;
            _length = _bt.Length;
        }

        /// <summary>
        /// Only rewinds the cursor and length; old bytes stay in the buffer until later writes
        /// overwrite them.
        /// </summary>
        public void Reset()
        {
            position = 0;
            _length = 0;
        }

        public byte[] bt
        {
            get { return _bt; }
        }

        public int length
        {
            get { return _length; }
        }

        /// <summary>
        /// The first byte holds the low six magnitude bits plus the sign (0x40); each further byte
        /// holds seven bits, and 0x80 marks that another byte follows. At most four bytes are
        /// written, giving 6+7+7+7 = 27 bits, so magnitudes up to 134217727 round-trip. Example:
        /// 100 gives 0xA4 0x01 (36 with the flag, then 1), and -5 gives the single byte 0x45.
        /// </summary>
        public void Write(int v)
        {
            var neg = v < 0;
            if (neg)
            {
                v = -v;
            }

            var i = 1;
            var b = v & 0x3F;
            if (neg)
            {
                b |= 0x40;
            }

            v >>= 6;
            _bt[position] = (byte) (v > 0 ? b | 0x80 : b);
            position++;
            if (position > _length)
            {
                _length = position;
            }

            while (v > 0)
            {
                b = v & 0x7F;
                v >>= 7;
                _bt[position] = (byte) (v > 0 ? b | 0x80 : b);
                position++;
                if (position > _length)
                {
                    _length = position;
                }

                i++;
                // Caps the code at four bytes, matching the same cap in Read_int.
                if (i >= 4) break;
            }
        }

        public void Write(byte v)
        {
            _bt[position] = v;
            position++;
            if (position > _length)
            {
                _length = position;
            }
        }

        public void Write(float v)
        {
            // Stores thousandths as an int, truncated toward zero: 2.5 becomes 2500 and -0.0019
            // becomes -1. Read_float scales back by 0.001.
            v *= 1000;
            Write((int)v);
        }

        public void Write(long v)
        {
            // Splits v into a quotient and remainder by 134217727 so that both halves fit the int
            // code. Example: 300000000 gives high 2 and low 31564546, and Read_long rebuilds it as
            // 2*134217727+31564546. Both parts keep the sign of v.
            var high = (int) (v / MAX_EXCEL_INT);
            var low = (int) (v % MAX_EXCEL_INT);
            Write(high);
            Write(low);
        }

        private static System.Text.UTF8Encoding coding = new System.Text.UTF8Encoding(false);//不带BOM

        /// <summary>
        /// Writes the UTF-8 byte count, not the character count, and then the raw bytes; an empty
        /// string is just a zero prefix.
        /// </summary>
        public void Write(string v)
        {
            var vb = coding.GetBytes(v);
            Write(vb.Length);
            Array.Copy(vb, 0, _bt, position, vb.Length);
            position += vb.Length;
            if (position > _length)
            {
                _length = position;
            }
        }

        /// <summary>
        /// A raw copy with no length prefix, so the reader must already know the count.
        /// </summary>
        public void Write(byte[] sourceData, int sourceIndex, int length)
        {
            Array.Copy(sourceData, sourceIndex, _bt, position, length);
            position += length;
            if (position > _length)
            {
                _length = position;
            }
        }

        /// <summary>
        /// Text that fails to parse writes 0, because TryParse leaves the out value at 0 on
        /// failure.
        /// </summary>
        public void WriteAsInt(string v)
        {
            var _v = 0;
            int.TryParse(v, out _v);
            Write(_v);
        }

        public void WriteAsFloat(string v)
        {
            var _v = 0f;
            float.TryParse(v, out _v);
            Write(_v);
        }

        public void WriteAsLong(string v)
        {
            long _v = 0;
            long.TryParse(v, out _v);
            Write(_v);
        }

        /// <summary>
        /// Brackets are stripped and the first three comma parts are parsed as floats. Empty text
        /// or fewer than three parts writes three zeros, and any part that fails to parse writes 0.
        /// Example: "[1,2.5,3]" writes 1000, 2500 and 3000.
        /// </summary>
        public void WriteAsVector3(string v)
        {
            v = v.Replace("[", string.Empty);
            v = v.Replace("]", string.Empty);
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                Write(0);
                Write(0);
                return;
            }
            var vector3Arr = v.Split(',');
            if (vector3Arr.Length < 3)
            {
                Write(0);
                Write(0);
                Write(0);
                return;
            }
            var _v1 = 0f;
            var _v2 = 0f;
            var _v3 = 0f;
            float.TryParse(vector3Arr[0], out _v1);
            float.TryParse(vector3Arr[1], out _v2);
            float.TryParse(vector3Arr[2], out _v3);
            Write(_v1);
            Write(_v2);
            Write(_v3);
        }

        /// <summary>
        /// Strips square and curly brackets and outer spaces, then writes the element count
        /// followed by each element; empty text writes only a count of 0. Empty or bad elements
        /// still count and write 0, so "{1,,3}" writes 3, 1, 0, 3.
        /// </summary>
        public void WriteAsIntArray(string v)
        {
            v = v.Replace("[", string.Empty);
            v = v.Replace("]", string.Empty);
            v = v.Replace("}", string.Empty);
            v = v.Replace("{", string.Empty);
            v = v.Trim(' ');
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                return;
            }
            var arr = v.Split(',');
            var arrLen = arr.Length;
            Write(arrLen);
            for (var i = 0; i < arrLen; i++)
            {
                var _v = 0;
                int.TryParse(arr[i], out _v);
                Write(_v);
            }
        }

        public void WriteAsFloatArray(string v)
        {
            v = v.Replace("[", string.Empty);
            v = v.Replace("]", string.Empty);
            v = v.Replace("}", string.Empty);
            v = v.Replace("{", string.Empty);
            v = v.Trim(' ');
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                return;
            }
            var arr = v.Split(',');
            var arrLen = arr.Length;
            Write(arrLen);
            for (var i = 0; i < arrLen; i++)
            {
                var _v = 0f;
                float.TryParse(arr[i], out _v);
                Write(_v);
            }
        }

        /// <summary>
        /// Elements are written exactly as split, without trimming, so "a, b" stores "a" and " b".
        /// </summary>
        public void WriteAsStringArray(string v)
        {
            v = v.Replace("[", string.Empty);
            v = v.Replace("]", string.Empty);
            v = v.Replace("}", string.Empty);
            v = v.Replace("{", string.Empty);
            v = v.Trim(' ');
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                return;
            }
            var arr = v.Split(',');
            Write(arr.Length);
            for (var i = 0; i < arr.Length; i++)
            {
                Write(arr[i]);
            }
        }

        /// <summary>
        /// Row separators for 2D cells. Each piece keeps stray outer brackets, which the 1D writers
        /// strip.
        /// </summary>
        static readonly string[] arr2DArraySplit = new[] { "],[", "},{" };

        public void WriteAsFloatArray2d(string v)
        {
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                return;
            }
            var arrArr = v.Split(arr2DArraySplit, StringSplitOptions.RemoveEmptyEntries);
            var stringArray2Len = arrArr.Length;
            Write(stringArray2Len);
            for (var i = 0; i < stringArray2Len; i++)
            {
                WriteAsFloatArray(arrArr[i]);
            }
        }

        /// <summary>
        /// Writes the row count, then each row as an int array. Example: "[[1,2],[3]]" splits into
        /// "[[1,2" and "3]]", writing 2, then 2,1,2, then 1,3. The text "[]" is not empty here, so
        /// it yields one row of length 0.
        /// </summary>
        public void WriteAsIntArray2d(string v)
        {
            if (string.IsNullOrEmpty(v))
            {
                Write(0);
                return;
            }
            var arrArr = v.Split(arr2DArraySplit, StringSplitOptions.RemoveEmptyEntries);
            var stringArray2Len = arrArr.Length;
            Write(stringArray2Len);
            for (var i = 0; i < stringArray2Len; i++)
            {
                WriteAsIntArray(arrArr[i]);
            }
        }

        /// <summary>
        /// Writes only the used bytes of v, prefixed by their count; ReadByteArray reverses this.
        /// </summary>
        public void Write(ByteArray v)
        {
            Write(v.length);
            Write(v.bt, 0, v.length);
        }

        /// <summary>
        /// Decodes the format of Write(int). Clearing bit 0x40 leaves b equal to num exactly when
        /// the continuation bit is off. Each further byte adds seven bits at shifts 6, 13 and 20.
        /// Example: 0xA4 0x01 gives 36 | (1 &lt;&lt; 6) = 100.
        /// </summary>
        public int Read_int()
        {
            var i = 1;
            int b = _bt[position];
            position++;
            var num = b & 0x3F;
            var neg = (b & 0x40) > 0;
            b &= 0xBF;
            var num1 = num;
            while (b != num)
            {
                b = _bt[position];
                position++;
                num = b & 0x7F;
                num1 |= num << (((7 * (i - 1)) + 6));
                i++;
                if (i >= 4)
                {
                    break;
                }
            }

            if (neg)
            {
                num1 = -num1;
            }

            return num1;
        }

        public float Read_float()
        {
            return Read_int() * 0.001f;
        }

        public long Read_long()
        {
            long high = Read_int();
            long low = Read_int();
            return high * MAX_EXCEL_INT + low;
        }

        /// <summary>
        /// A zero length prefix returns an empty string without moving past any further bytes.
        /// </summary>
        public string Read_string()
        {
            var i = Read_int();
            if (i <= 0)
            {
                return string.Empty;
            }
            var v = coding.GetString(_bt, position, i);
            position += i;
            return v;
        }

        /// <summary>
        /// Consumes one encoded int and returns an empty string in every case, so the cursor moves
        /// exactly as it does with Read_int.
        /// </summary>
        public string Read_localize()
        {
            var i = Read_int();
            if (i < 0)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        public Vector3 Read_vector3()
        {
            var _vx = Read_float();
            var _vy = Read_float();
            var _vz = Read_float();
            return new Vector3(_vx, _vy, _vz);
        }

        /// <summary>
        /// Reads the count prefix and then that many ints, the layout written by WriteAsIntArray; a
        /// count of 0 gives an empty array.
        /// </summary>
        public int[] Read_int_array()
        {
            var len = Read_int();
            var arr = new int[len];
            for (var i = 0; i < len; i++)
            {
                arr[i] = Read_int();
            }
            return arr;
        }

        public float[] Read_float_array()
        {
            var len = Read_int();
            var arr = new float[len];
            for (var i = 0; i < len; i++)
            {
                arr[i] = Read_float();
            }
            return arr;
        }

        public string[] Read_string_array()
        {
            var len = Read_int();
            var arr = new string[len];
            for (var i = 0; i < len; i++)
            {
                arr[i] = Read_string();
            }
            return arr;
        }

        /// <summary>
        /// Each row carries its own count, as written by WriteAsFloatArray2d, so rows may differ in
        /// length.
        /// </summary>
        public float[][] Read_float_array_2d()
        {
            var len = Read_int();
            var arr = new float[len][];
            for (var i = 0; i < len; i++)
            {
                var len2 = Read_int();
                arr[i] = new float[len2];
                for (var j = 0; j < len2; j++)
                {
                    arr[i][j] = Read_float();
                }
            }
            return arr;
        }

        public int[][] Read_int_array_2d()
        {
            var len = Read_int();
            var arr = new int[len][];
            for (var i = 0; i < len; i++)
            {
                var len2 = Read_int();
                arr[i] = new int[len2];
                for (var j = 0; j < len2; j++)
                {
                    arr[i][j] = Read_int();
                }
            }
            return arr;
        }

        /// <summary>
        /// Rejects a negative count or one that runs past length, logging and returning null; by
        /// then the cursor has already moved past the count prefix. On success the result gets its
        /// own buffer of exactly count bytes, with its length set to match.
        /// </summary>
        public ByteArray ReadByteArray()
        {
            var count = Read_int();
            if (count < 0 || position + count > length)
            {
                Debug.LogError("ReadByteArray数据异常：count=" + count + ",pos=" + position + ",len=" + length);
                return null;
            }
            var r = new ByteArray(count);
            Array.Copy(_bt, position, r._bt, 0, count);
            position += count;
            r._length = count;

            return r;
        }
    }
}
