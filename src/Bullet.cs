/*
 * A bullet that moves on a UI RectTransform. Each Update advances pos along dir at the current
 * speed, raises speed up to MAX_SPEED, and then asks GamePanel to reflect it off a monster or off
 * a zone edge. Update returns true once the bullet is heading down and has passed below
 * GamePanel.Panel.zoneMin.y. Recycle parks the bullet offscreen, and SetPosAndDir puts it back
 * into play.
 */
using UnityEngine;

/// <summary>
/// 弹头类
/// </summary>
public class Bullet
{
    public const float RADIUS = 30;

    public const float MAX_SPEED = 2000;

    public RectTransform transform { get; private set; }

    public Vector2 pos { get; private set; }
    /// <summary>
    /// 方向
    /// </summary>
    public Vector2 dir;
    /// <summary>
    /// 动画
    /// </summary>
    Animation animation;
    /// <summary>
    /// 伤害
    /// </summary>
    public int damage = 1;
    public float speed = 1000;

    /// <summary>
    /// The Animation component is looked up once here, so the bullet prefab must carry one on the
    /// same object.
    /// </summary>
    public Bullet(RectTransform t)
    {
        transform = t;
        animation = transform.GetComponent<Animation>();
    }
    /// <summary>
    /// 回收弹头
    /// </summary>
    public void Recycle() {
        // Recycle resets only speed and the on-screen position; pos and dir keep their old values
        // until SetPosAndDir is called.
        speed = 1000;
        transform.anchoredPosition = Vector2.up * 9999;
    }
    /// <summary>
    /// 逻辑通知
    /// </summary>
    /// <param name="delta"></param>
    public bool Update(float delta)
    {
        // Example: at speed 1000 and delta 0.02, pos moves by 20 times dir, and speed becomes 1001
        // on the next line.
        pos += dir * delta * speed;
        speed += delta * 50;//slide up
        speed = speed > MAX_SPEED ? MAX_SPEED : speed;

        transform.anchoredPosition = pos;

        //碰撞到怪物会发生九十度弹射
        if (GamePanel.Panel.TestMonsterHurtReflect(this))
        {
            // The zone-edge test runs only when no monster reflected the bullet this frame.
            animation.Play("Bullet");
        }
        else
        {
            //会碰撞到区域边界会发生
            GamePanel.Panel.TestBulletZoneReflect(this);
        }

        // The exit check applies only while the bullet moves downward, so a bullet still rising
        // near the bottom is kept.
        if (dir.y < 0)
        {
            //到达底部禁区
            if (pos.y < GamePanel.Panel.zoneMin.y )
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 命中后加速
    /// </summary>
    public void AddSpeedOnHit()
    {
        // Each hit adds 70, clamped to MAX_SPEED in the same way as the gradual speed-up in
        // Update.
        speed += 70;
        speed = speed > MAX_SPEED ? MAX_SPEED : speed;
    }

    public void SetPosAndDir(Vector2 p, Vector2 d)
    {
        pos = p;
        dir = d;
        transform.anchoredPosition = pos;
    }
}
