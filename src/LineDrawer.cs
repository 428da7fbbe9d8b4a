/*
 * Tick follows the aim while the panel waits for a line and the left button is held. On release
 * with an upward aim it switches the panel to Fire and queues the bullets, which then leave one
 * per CreateBulletInterval in fireDir; the queue is dropped in any state but Fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 瞄准线：等待瞄准时按住画线，松开后按间隔发射子弹
/// </summary>
public class LineDrawer
{
    private RectTransform line;
    // 当前瞄准方向，y > 0 才有效
    private Vector2 aimDir;
    // 发射方向
    private Vector2 fireDir;
    // 待发射的子弹ID
    private List<int> listWaitBullet = new List<int>();
    // 距下一颗子弹的时间
    private float createTime;

    public void Init(Transform line)
    {
        this.line = line as RectTransform;
        line.gameObject.SetActive(false);
    }

    public void Tick(float delta)
    {
        GamePanel panel = GamePanel.Panel;
        if (panel.currState == GamePanel.State.WaitLine)
        {
            if (Input.GetMouseButton(0))
            {
                // 面板原点在屏幕顶部中间
                Vector2 firerPos = line.parent.localPosition;
                // Scaling by ratioWithScreen turns screen pixels into panel units before the aim
                // is taken from the firer.
                Vector2 pointer = (Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height)) * UI.UIManager.Instance.ratioWithScreen;
                aimDir = (pointer - firerPos).normalized;
                // 只能向上瞄准：向下的方向没有终点
                line.gameObject.SetActive(aimDir.y > 0);
                if (aimDir.y > 0)
                {
                    float length = Vector2.Distance(firerPos, panel.GetEndPos(firerPos, aimDir));
                    line.sizeDelta = new Vector2(line.sizeDelta.x, length);
                    // Atan2(x, y) is the angle from straight up, positive to the right, while
                    // Unity's z rotation is counter-clockwise, so it is negated: aim (1,1) gives
                    // 45 degrees and a rotation of -45.
                    line.localEulerAngles = new Vector3(0, 0, -MathF.Atan2(aimDir.x, aimDir.y) * 180 / MathF.PI);
                }
            }
            else if (aimDir.y > 0)
            {
                fireDir = aimDir;
                Clear();
                panel.ChangeToState(GamePanel.State.Fire);
                for (int i = 0; i < GameMath.GetNeedCreateBulletNum(); i++)
                {
                    // Each unlocked bullet id fills FireBulletNum slots in a row: with
                    // FireBulletNum 3, slots 0 to 2 take the first id and slots 3 to 5 the second.
                    listWaitBullet.Add(GameManager.Instance.listUnlockBullet[i / GameMath.FireBulletNum]);
                }
                createTime = 0;
            }
        }

        // 只在发射状态发射，其他状态（如重开）丢弃
        if (panel.currState != GamePanel.State.Fire)
        {
            listWaitBullet.Clear();
        }
        // A long frame can fire several bullets at once, and adding the interval instead of
        // resetting it keeps the spacing even.
        while (listWaitBullet.Count > 0 && createTime <= 0)
        {
            panel.CreateBullet(listWaitBullet[0], fireDir);
            listWaitBullet.RemoveAt(0);
            createTime += GameMath.CreateBulletInterval;
        }
        createTime -= delta;
    }

    public void Clear()
    {
        aimDir = Vector2.zero;
        line.gameObject.SetActive(false);
    }
}
