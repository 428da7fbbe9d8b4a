/*
 * Creates one ClientProxy on a persistent object on the first Create call only, then initialises
 * MessageFactory and the NetPacker it keeps; later calls return at once.
 */
using UnityEngine;
using Network;
using Network.Messages;

/// <summary>
/// 客户端代理：唯一实例，跨场景保留，持有网络消息打包器
/// </summary>
public class ClientProxy : MonoBehaviour
{
    private static ClientProxy instance;

    private NetPacker netPacker;

    public static void Create()
    {
        if (instance != null)
        {
            return;
        }
        GameObject go = new GameObject("ClientProxy");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<ClientProxy>();

        MessageFactory.Initialize();
        instance.netPacker = new NetPacker();
        instance.netPacker.Initialize();
    }
}
