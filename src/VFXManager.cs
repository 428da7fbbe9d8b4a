/*
 * Instantiates effects from Resources under a parent and destroys each one LifeTime seconds later,
 * counted by an Update that its owner calls with the frame delta; listEffect and listTime stay
 * parallel by index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效管理器：在指定节点下播放特效，到时销毁
/// </summary>
public class VFXManager : Singleton<VFXManager>
{
    // 特效存在时间（秒）
    private const float LifeTime = 1f;

    private List<GameObject> listEffect = new List<GameObject>();
    private List<float> listTime = new List<float>();

    public void PlayAt(string effectPath, Transform parent, Vector3 localOffset)
    {
        GameObject prefab = Resources.Load(effectPath) as GameObject;
        if (prefab == null)
        {
            // A path that loads no prefab is skipped without error.
            return;
        }
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localOffset;
        listEffect.Add(go);
        listTime.Add(LifeTime);
    }

    public void Update(float delta)
    {
        // Going backwards lets RemoveAt run without skipping the next entry.
        for (int i = listEffect.Count - 1; i >= 0; i--)
        {
            listTime[i] -= delta;
            if (listTime[i] <= 0)
            {
                Object.Destroy(listEffect[i]);
                listEffect.RemoveAt(i);
                listTime.RemoveAt(i);
            }
        }
    }
}
