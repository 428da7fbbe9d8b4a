/*
 * Writes every kind of value ByteArray supports into one buffer, including arrays parsed from text
 * and a nested ByteArray, then rewinds position to 0 and reads each one back in write order, so
 * the reads must mirror the writes exactly.
 */
using System;
using Database;
using Xunit;

public class ByteArrayTests
{
    [Fact]
    public void ValuesReadBackAsWritten()
    {
        var inner = new ByteArray(8);
        inner.Write("内");
        var b = new ByteArray(256);
        int[] ints = { -1, 63, 64, 8191, 8192, 134217727 };
        foreach (var v in ints)
        {
            b.Write(v);
        }
        // Six ints in 13 bytes means ints take a variable number of bytes; the values sit either
        // side of 64 and 8192.
        Assert.Equal(13, b.length);
        b.Write(20000000000L);
        b.Write(-20000000000L);
        b.Write(-1.234f);
        b.Write("中文");
        b.Write("");
        b.WriteAsIntArray("[1,-2,300]");
        b.WriteAsFloatArray("0.5,-1.25");
        b.WriteAsStringArray("a,字");
        b.WriteAsIntArray2d("[1,2],[3,4]");
        b.WriteAsFloatArray2d("[0.5],[1.5,2.5]");
        // ReadByteArray reads this -1 back as null; the nested array then follows with its own
        // length.
        b.Write(-1);
        b.Write(inner);
        b.position = 0;
        float[] Round(float[] a) => Array.ConvertAll(a, v => MathF.Round(v, 3));
        foreach (var v in ints)
        {
            Assert.Equal(v, b.Read_int());
        }
        Assert.Equal(20000000000L, b.Read_long());
        Assert.Equal(-20000000000L, b.Read_long());
        Assert.Equal(-1.234f, MathF.Round(b.Read_float(), 3));
        Assert.Equal("中文", b.Read_string());
        Assert.Equal("", b.Read_string());
        Assert.Equal(new[] { 1, -2, 300 }, b.Read_int_array());
        Assert.Equal(new[] { 0.5f, -1.25f }, Round(b.Read_float_array()));
        Assert.Equal(new[] { "a", "字" }, b.Read_string_array());
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 } }, b.Read_int_array_2d());
        Assert.Equal(new[] { new[] { 0.5f }, new[] { 1.5f, 2.5f } }, Array.ConvertAll(b.Read_float_array_2d(), Round));
        Assert.Null(b.ReadByteArray());
        var read = b.ReadByteArray();
        Assert.Equal(inner.length, read.length);
        Assert.Equal("内", read.Read_string());
        // A length of 2 followed by a single byte is too short, so ReadByteArray gives null rather
        // than a partial array.
        var shortData = new ByteArray(4);
        shortData.Write(2);
        shortData.Write((byte)7);
        shortData.position = 0;
        Assert.Null(shortData.ReadByteArray());
    }
}
