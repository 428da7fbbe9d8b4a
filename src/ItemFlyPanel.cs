/*
 * Animates box icons flying from a screen position to a corner counter. AddFly converts the start
 * point to panel-centred coordinates, takes an icon from a per-type pool or creates one, and
 * queues it. Tick moves each queued icon part of the way toward its target and returns arrived
 * icons to the cache. The icons are pooled by box type because an icon's sprite is set only when
 * it is created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.EventSystems;

/// <summary>
/// 物品飞行面板
/// </summary>
public class ItemFlyPanel : UIScene
{
    class FlyItem {
        public int boxType;
        public int num;
        public Vector2 pos;
        public Vector2 targetPos;
        public Transform trans;
        public Image img;
        public Text txtNum;


        public FlyItem(Transform itemClone) {

            trans = itemClone;
            img = trans.GetComponent<Image>();
            txtNum = trans.Find("TxtInfo").GetComponent<Text>();
        }
    }
    public override string PrefabPath { get { return "UI/Panel/Common/ItemFlyPanel"; } }
    public override SceneGroup Group { get { return SceneGroup.MAIN; } }

    GameObject itemClone;

    List<FlyItem> listFlyItem = new List<FlyItem>();
    List<FlyItem> listFlyItemCache = new List<FlyItem>();
    protected override void OnUIResLoaded()
    {
        itemClone = rootTransform.Find("Item").gameObject;
    }

    /// <summary>
    /// Scaling by ratioWithScreen and subtracting half the screen size moves the origin to the
    /// centre. For example, the exact screen centre maps to (0, 0). num is stored, and the count
    /// text is cleared.
    /// </summary>
    public void AddFly(int boxType, int num, Vector2 oldPos) {
        oldPos *= UIManager.Instance.ratioWithScreen;
        oldPos -= UIManager.Instance.fullScreenSize * 0.5f;
        var flyItem = GetFlyItem(boxType);
        flyItem.trans.localPosition = oldPos;
        flyItem.trans.gameObject.SetActive(true);
        flyItem.txtNum.text = string.Empty;
        flyItem.boxType = boxType;
        flyItem.num = num;
        flyItem.pos = oldPos;
        flyItem.targetPos = GetTargetPos(boxType);
        listFlyItem.Add(flyItem);
    }

    FlyItem GetFlyItem(int boxType)
    {
        FlyItem flyItem = null;
        for (int i = 0; i < listFlyItemCache.Count; i++)
        {
            // Only a cached icon of the same type is reused, because its sprite already matches;
            // otherwise a new clone is made with "ActorImg/Box" plus the type as its sprite.
            if (listFlyItemCache[i].boxType == boxType) {
                flyItem = listFlyItemCache[i];
                listFlyItemCache.RemoveAt(i);
                break;
            }
        }
        if (flyItem == null)
        {
            var trans = GameObject.Instantiate(itemClone).transform;
            trans.SetParent(rootTransform);
            trans.localScale = Vector3.one;
            flyItem = new FlyItem(trans);
            flyItem.img.overrideSprite = Resources.Load("ActorImg/Box" + boxType, typeof(Sprite)) as Sprite;
        }
        return flyItem;
    }

    Vector2 GetTargetPos(int boxType)
    {
        // Types 1 and 2 go 70 left and 30 down from the top-right corner. Every other type goes 50
        // left of the right edge and 140 up from the bottom.
        Vector2 posReal = UIManager.Instance.fullScreenSize * 0.5f;
        switch (boxType)
        {
            case 1:
            case 2:
                posReal.x -= 70;
                posReal.y -= 30;
                break;
            default:
                posReal.x -= 50;
                posReal.y = - posReal.y + 140;
                break;
        }
        return posReal;
    }

    public override void Tick(float delta)
    {

        for (int i = 0; i < listFlyItem.Count; i++)
        {
            FlyItem flyItem = listFlyItem[i];
            // An icon that snapped onto its target on an earlier tick is hidden and cached here.
            // The loop then stops, so the remaining icons skip this tick, and at most one icon is
            // released per tick.
            if (flyItem.pos == flyItem.targetPos) {
                listFlyItem.Remove(flyItem);
                flyItem.trans.gameObject.SetActive(false);
                listFlyItemCache.Add(flyItem);
                break;
            }
            if (Vector2.Distance(flyItem.pos, flyItem.targetPos) > 1)
            {
                // Each tick covers 15 percent of the remaining distance; once within 1 unit, the
                // icon snaps exactly onto the target so that the equality test above can succeed.
                flyItem.pos = Vector2.Lerp(flyItem.pos, flyItem.targetPos, 0.15f);
            }
            else {
                flyItem.pos = flyItem.targetPos;
            }
            flyItem.trans.localPosition = flyItem.pos;
        }
    }
}
