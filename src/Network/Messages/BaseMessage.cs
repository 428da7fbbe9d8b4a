using System.IO;
using Network;

namespace Network.Messages
{
    /// <summary>
    /// 序列化器，所有序列化后的可传送的对象都是该类的子类 
    /// </summary>
	public abstract class SerializeAble
	{
		/// <summary>
		/// 序列化 
		/// </summary>
		/// <returns>序列化后的数据大小</returns>
		/// <param name="s">序列化流</param>
		public abstract int Serialize(BinaryWriter s);

		/// <summary>
		/// 反序列化 
		/// </summary>
		/// <returns>消耗的数据大小</returns>
		/// <param name="s">反序列化的数据流</param>
		public abstract int Deserialize(BinaryReader s);
	}

    /// <summary>
    /// 消息基类 
    /// </summary>
	public abstract class BaseMessage : SerializeAble
	{
		/// <summary>
		/// 缓冲区长度限制 
		/// </summary>
		public const int BYTE_BUFFER_SIZE = 40960;

		/// <summary>
		/// 字符串长度限制 
		/// </summary>
		public const int MAX_STRING_LEN = 32768;
		
		/// <summary>
		/// 获取消息id 
		/// </summary>
		/// <returns>消息id</returns>
		public abstract MessageType GetId();

		/// <summary>
		/// Always returns null; it fits CreateFunc, so passing it to RegisterMessageId would bind
		/// the id to BaseMessage itself.
		/// </summary>
		public static BaseMessage Create(BinaryReader s)
		{
			return null;
		}
	}
}
