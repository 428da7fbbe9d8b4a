using System;
using System.IO;
using System.Collections.Generic;
using Network;


namespace Network.Messages
{
    /// <summary>
    /// 消息列表
    /// </summary>
	public class MessageFactory
	{
        /// <summary>
        /// 消息Id列表, 消息的id  
        /// </summary>
		private static Dictionary<int, Item> items = new Dictionary<int, Item>();

		// 已缓存的消息, 当某个消息只有一个类型时可用。
		private static Dictionary<int, BaseMessage> dictItemCache = new Dictionary<int, BaseMessage>();
		

		/// <summary>
		/// Reverse map from message class to id, kept in step with items by RegisterMessageId.
		/// </summary>
		private static Dictionary<Type, int> types = new Dictionary<Type, int>();

		/// <summary>
		/// 当前协议版本号 
		/// </summary>
		public const int ProtocolVersion = 623;

		public class Item
		{
			public CreateFunc create;
		}

		public delegate BaseMessage CreateFunc(BinaryReader s);
		
		public MessageFactory ()
		{
		}
		
		public static void Initialize()
		{
		}

		/// <summary>
		/// 根据消息结构体获取对应的消息id 
		/// </summary>
		/// <returns>消息id</returns>
		/// <typeparam name="T">消息结构体类型</typeparam>
		public static MessageType GetMessageId<T>() where T: BaseMessage
		{
			int id;
			if (types.TryGetValue(typeof(T), out id))
			{
				return (MessageType)id;
			}
			// Lookup is by exact type, so a subclass of a registered class is not matched.
			return MessageType.MSG_Undefined;
		}

		/// <summary>
		/// 根据消息结构体类型获取对应的消息id 
		/// </summary>
		public static MessageType GetMessageId(System.Type type)
		{
			int id;
			if (types.TryGetValue(type, out id))
			{
				return (MessageType)id;
			}
			return MessageType.MSG_Undefined;
		}

		/// <summary>
		/// 注册一个消息和消息id的对应关系, 使用这种手段来解除消息文件的编译依赖及消息工程文件的协议版本号 
		/// </summary>
		/// <returns><c>true</c>, 消息id已被注册, <c>false</c> 注册失败. </returns>
		/// <param name="_id">消息id</param>
		/// <param name="func">产生消息的逻辑</param>
		public static bool RegisterMessageId(MessageType _id, CreateFunc func)
		{
			int id = (int)_id;
			if (items.ContainsKey(id))
			{
				return false;
			}

			// The key is the class that declares the create method, so each class can own only one
			// id.
			if (types.ContainsKey(func.Method.DeclaringType))
			{
				return false;
			}

			// Both checks run before either add, so a rejected call leaves both maps unchanged.
			Item item = new Item();
			item.create = func;
			items.Add(id, item);
			types.Add(func.Method.DeclaringType, id);
			return true;
		}

		/// <summary>
		/// 根据消息id创建消息
		/// </summary>
		public static BaseMessage Create(MessageType _id, BinaryReader s)
		{
			int id = (int)_id;
			BaseMessage message;
			Item item;
			// Only the first message for an id is built from s; later calls read s into that same
			// instance. Unregistered ids return null and are not cached.
			if (!dictItemCache.TryGetValue(id, out message))
			{
				if (items.TryGetValue(id, out item))
				{
					message = item.create(s);
					dictItemCache.Add(id, message);
				}
			}
			else
			{
				message.Deserialize(s);
			}
			return message;
		}
	}
}
