/// <summary>
/// 泛型单例模式基类,继承该类即可快速创建单例类。
/// 如果想立即启用,请实现方法体并调用Instance
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Created lazily on first access, without locking; later calls return the same object.
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    protected Singleton()
    {
    }
}
