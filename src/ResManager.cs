/*
 * Loads sprites from Resources by path and keeps each result, including a null one, in a
 * dictionary, so every path is loaded at most once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源管理器
/// 按路径加载Sprite并缓存
/// </summary>
public class ResManager : Singleton<ResManager>
{
    Dictionary<string, Sprite> dictSpCache = new Dictionary<string, Sprite>();
    public Sprite GetSprite(string path)
    {
        if (dictSpCache.ContainsKey(path))
        {
            return dictSpCache[path];
        }
        else
        {
            Sprite sp = Resources.Load(path, typeof(Sprite)) as Sprite;
            dictSpCache.Add(path, sp);
            return sp;
        }
    }
}
