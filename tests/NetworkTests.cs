/*
 * Tests the network helpers without a connection: the growable RingBuffer, the fixed-width binary
 * writer and reader, the message header parse, the static message factory and the packer with no
 * session key.
 */
using System;
using System.IO;
using System.Linq;
using Network;
using Network.Messages;
using Xunit;

public class NetworkTests
{
    static byte[] Bytes(int from, int count) => Enumerable.Range(from, count).Select(i => (byte)i).ToArray();

    [Fact]
    public void RingBufferWrapsAndGrowsInOrder()
    {
        var ring = new RingBuffer(8);
        var read = new byte[16];
        ring.Write(Bytes(1, 6), 6);
        // Reading 4 of 6 bytes leaves 5 and 6 held; 5 more make 7, which fits in 8, so the data
        // wraps round without growing.
        Assert.Equal(4, ring.Read(read, 4));
        Assert.Equal(Bytes(1, 4), read[..4]);
        ring.Write(Bytes(7, 5), 5);
        Assert.Equal(8, ring.Capacity);
        // The indexer counts from the read position, not from slot 0.
        Assert.Equal(Bytes(5, 7), Enumerable.Range(0, 7).Select(i => ring[i]).ToArray());
        Assert.Equal(5, ring.Read(read, 5));
        Assert.Equal(Bytes(5, 5), read[..5]);
        ring.Write(Bytes(12, 6), 6);
        ring.Write(Bytes(18, 2), 2);
        // After reading 5, two bytes remain; 6 more fill the 8 slots exactly, and 2 more need 10,
        // so capacity grows to 12 and the order is kept.
        Assert.Equal(12, ring.Capacity);
        // Asking for 16 returns only the 10 bytes held.
        Assert.Equal(10, ring.Read(read, 16));
        Assert.Equal(Bytes(10, 10), read[..10]);
    }

    [Fact]
    public void FastWriterAndReaderRoundTrip()
    {
        var stream = new MemoryStream();
        var writer = new FastBinaryWriter(stream);
        writer.Write(Math.PI);
        writer.Write(-1.25f);
        writer.Write(int.MinValue);
        writer.Write(-1234567890123L);
        writer.Write((short)-2);
        writer.Write(0xFFFFFFFEu);
        writer.Write(0xFEDCBA9876543210ul);
        writer.Write((ushort)65535);
        // 8+4+4+8+2+4+8+2 = 40 bytes: each value takes its fixed size with no prefix.
        Assert.Equal(40, stream.Length);
        stream.Position = 0;
        var reader = new FastBinaryReader(stream);
        Assert.Equal(Math.PI, reader.ReadDouble());
        Assert.Equal(-1.25f, reader.ReadSingle());
        Assert.Equal(int.MinValue, reader.ReadInt32());
        Assert.Equal(-1234567890123L, reader.ReadInt64());
        Assert.Equal(-2, reader.ReadInt16());
        Assert.Equal(0xFFFFFFFEu, reader.ReadUInt32());
        Assert.Equal(0xFEDCBA9876543210ul, reader.ReadUInt64());
        Assert.Equal(65535, reader.ReadUInt16());
    }

    [Fact]
    public void MessageDataReadsHeader()
    {
        var message = new MessageData();
        // The header word, little-endian on usual hosts, sets the top two bits, puts checksum 0xAB
        // from bit 22 and 106 in the low bits; the id 0x1234 follows in two bytes and 9 is
        // payload.
        var buf = BitConverter.GetBytes(0xC0000000u | (0xABu << 22) | 106u).Concat(new byte[] { 0x34, 0x12, 9 }).ToArray();
        Assert.True(message.FromReceivedBuf(buf));
        // The low field of 106 comes back as a dataSize of 100, 6 less, the size of the header
        // word and id together.
        Assert.Equal(100u, message.dataSize);
        Assert.Equal(0xABu, message.checkSum);
        Assert.Equal(0x1234, message.id);
        // Five bytes cannot hold the 6-byte header with its id, so the parse fails.
        Assert.False(new MessageData().FromReceivedBuf(buf[..5]));
    }

    class MessageA : BaseMessage
    {
        public int Value;
        public override int Serialize(BinaryWriter s) => 0;
        public override int Deserialize(BinaryReader s)
        {
            Value = s.ReadInt32();
            return 4;
        }
        public override MessageType GetId() => (MessageType)1001;
        /// <summary>
        /// static new hides BaseMessage.Create, so each class has its own creator to register.
        /// </summary>
        public static new BaseMessage Create(BinaryReader s) => new MessageA { Value = s.ReadInt32() };
    }

    class MessageB : MessageA
    {
        public static new BaseMessage Create(BinaryReader s) => new MessageB();
    }

    class MessageC : MessageA
    {
        public static new BaseMessage Create(BinaryReader s) => new MessageC();
    }

    static BinaryReader Reader(int value) => new BinaryReader(new MemoryStream(BitConverter.GetBytes(value)));

    [Fact]
    public void MessageFactoryRegistersAndCreates()
    {
        MessageType a = (MessageType)1001, b = (MessageType)1002, c = (MessageType)1003;
        Assert.True(MessageFactory.RegisterMessageId(a, MessageA.Create));
        // An id already taken is refused, and so is a creator already registered under another id.
        Assert.False(MessageFactory.RegisterMessageId(a, MessageB.Create));
        Assert.False(MessageFactory.RegisterMessageId(b, MessageA.Create));
        Assert.True(MessageFactory.RegisterMessageId(b, MessageB.Create));
        Assert.Equal(a, MessageFactory.GetMessageId<MessageA>());
        Assert.Equal(b, MessageFactory.GetMessageId(typeof(MessageB)));
        Assert.Equal(MessageType.MSG_Undefined, MessageFactory.GetMessageId<BaseMessage>());
        Assert.Equal(MessageType.MSG_Undefined, MessageFactory.GetMessageId(typeof(string)));
        var first = (MessageA)MessageFactory.Create(a, Reader(7));
        Assert.Equal(7, first.Value);
        // The factory keeps one instance per id: the second Create returns the same object
        // refilled from the new reader, so a message held from an earlier Create changes.
        Assert.Same(first, MessageFactory.Create(a, Reader(8)));
        Assert.Equal(8, first.Value);
        Assert.IsType<MessageB>(MessageFactory.Create(b, null));
        // An id with no creator gives null; registering one later makes it work, and registrations
        // stay in static state for the rest of the run.
        Assert.Null(MessageFactory.Create(c, null));
        MessageFactory.RegisterMessageId(c, MessageC.Create);
        Assert.IsType<MessageC>(MessageFactory.Create(c, null));
    }

    [Fact]
    public void NetPackerWithoutSessionKeyPassesDataThrough()
    {
        var packer = new NetPacker();
        var data = Bytes(1, 6);
        var packed = packer.Pack(data, 6);
        // With no session key, Pack hands back the very same array and length, and Unpack returns
        // the same message with its bytes unchanged.
        Assert.Same(data, packed.Key);
        Assert.Equal(6, packed.Value);
        var message = new MessageData { data = data, dataSize = 6 };
        Assert.Same(message, packer.Unpack(message));
        Assert.Same(data, message.data);
        Assert.Equal(Bytes(1, 6), data);
    }
}
