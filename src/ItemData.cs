/*
 * A plain data holder for an item's name, resource, type and count.
 */
using UnityEngine;
/// <summary>
/// 物品数据类
/// </summary>
public class ItemData
{
    public string name;
    public string res;
    public int type;
    public int num;
}
