/*
 * Holds gameplay tuning constants and stateless helpers for bullet power, gold rewards, level
 * config selection and bullet bounces off monsters. The helpers that need game state read it from
 * GameManager.Instance and CfgLevel.listAll and keep none of their own.
 */
using Config;
using UnityEngine;

public static class GameMath
{
    /// <summary>
    /// 升级子弹花费
    /// </summary>
    public const int UpgradeBulletCost = 500;

    /// <summary>
    /// 一次发射的子弹数
    /// </summary>
    public const int FireBulletNum = 3;

    /// <summary>
    /// 生成子弹间隔
    /// </summary>
    public const float CreateBulletInterval = 0.1f;

    /// <summary>
    /// 每通关n个关卡，获得额外练习步数
    /// </summary>
    public const int GetSGStepOnPassLevel = 10;

    /// <summary>
    /// 子弹组合矩阵，4x4
    /// </summary>
    public const int ChessboardSize = 4;

    /// <summary>
    /// 子弹能合并的数量
    /// </summary>
    public const int CanMergeCount = 3;

    /// <summary>
    /// 子弹矩阵中随机的格子类型数
    /// </summary>
    public const int ChessboardCellTypeCount = 3;

    /// <summary>
    /// 看视频广告加的元宝数
    /// </summary>
    public const int WatchAdAddGoldNum = 200;

    /// <summary>
    /// Highest chessboard cell level; GetBulletPower(int) below has power values for levels 1 to 5.
    /// </summary>
    public const int ChessboardCellMaxLevel = 5;
    /// <summary>
    /// 一次购买子弹拼接步数的花费
    /// </summary>
    public const int SmallGameStepPrice = 40;

    /// <summary>
    /// 一次出售拼接步数的数量
    /// </summary>
    public const int SGStepSellNumOnce = 10;
    
    /// <summary>
    /// 用子弹配置信息获得子弹的当前伤害
    /// </summary>
    /// <param name="cfg"></param>
    /// <returns></returns>
    public static int GetBulletPower(CfgBullet cfg)
    {
        return GameManager.Instance.GetBulletPower(cfg.id);
    }

    /// <summary>
    /// 最大血量换钱
    /// </summary>
    /// <param name="monsterTotalBlood"></param>
    /// <returns></returns>
    public static int GetGold(float monsterTotalBlood)
    {
        // The cast truncates, so 125 health gives 12 gold and anything under 10 gives 0.
        return (int)(monsterTotalBlood / 10f);
    }

    /// <summary>
    /// 关卡可能超出定义的数量，看用哪个配置，重复循环最后几个
    /// </summary>
    /// <returns></returns>
    public static int GetCurrUseConfigLevel()
    {
        GameManager mgr = GameManager.Instance;
        int ind = mgr.currLevel;
        // Levels within the config count are used as is. Beyond it, the level wraps through the
        // whole list, and a remainder of 0 maps to the last entry. With 20 configs, level 25 uses
        // 5 and level 40 uses 20. Once currLevel exceeds the count, the list must be non-empty or
        // the modulo throws.
        if (ind > CfgLevel.listAll.Count)
        {
            ind = ind % CfgLevel.listAll.Count;
            if (ind == 0)
            {
                ind = CfgLevel.listAll.Count;
            }
        }
        return ind;
    }

    /// <summary>
    /// 子弹面向怪物
    /// </summary>
    /// <param name="bullet"></param>
    /// <param name="monster"></param>
    public static bool IsBulletMoveToMonster(Bullet bullet, Monster monster)
    {
        Vector2 vec = monster.pos - bullet.pos;
        // An angle of exactly 90 degrees still counts as moving toward the monster.
        if (Vector2.Angle(vec, bullet.dir) > 90)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 子弹碰到怪物以后子弹的反方向  只考虑方向改变 距离不用改变：其他地方有逻辑
    /// </summary>
    /// <param name="bullet"></param>
    /// <param name="monster"></param>
    public static void ResetBulletDirByMonster(Bullet bullet, Monster monster)
    {
        float yDis = Mathf.Abs(monster.pos.y - bullet.pos.y);
        float xDis = Mathf.Abs (monster.pos.x - bullet.pos.x);
        // A hit within 0.7 of the radius vertically is treated as a side hit: x flips and 20% of y
        // moves into x's magnitude. For dir (0.6, 0.8), x becomes -0.6, then y becomes 0.64 and x
        // becomes -0.76. This branch and the next do not renormalize.
        if (yDis < monster.radius*0.7f)
        {
            bullet.dir.x = -bullet.dir.x;
            float p = bullet.dir.y * 0.2f;
            bullet.dir.y -= p;
            p = p < 0 ? -p : p;
            if (bullet.dir.x > 0)
            {
                bullet.dir.x += p;
            }
            else
            {
                bullet.dir.x -= p;
            }
        }
        else if (xDis < monster.radius * 0.7f)
        {
            bullet.dir.y = -bullet.dir.y;
            float r = bullet.dir.x * 0.3f;
            bullet.dir.x -= r;
            r = r < 0 ? -r : r;
            if (bullet.dir.y > 0)
            {
                bullet.dir.y += r;
            }
            else
            {
                bullet.dir.y -= r;
            }
        }
        else
        {
            // Otherwise the bullet reflects off the normal running from the monster centre to the
            // bullet, and the result is then normalized.
            bullet.dir = Vector2.Reflect(bullet.dir, (bullet.pos - monster.pos).normalized);
            bullet.dir.Normalize();
        }
        
        //不能垂直反弹
        if (bullet.dir.y <= 0.05f && bullet.dir.y > -0.08f)
        {
            bullet.dir.y = -0.08f;
        }
    }

    /// <summary>
    /// 计算还有生成多少子弹,当前解锁的子弹*3
    /// </summary>
    /// <returns></returns>
    public static int GetNeedCreateBulletNum()
    {
        return GameManager.Instance.listUnlockBullet.Count * FireBulletNum;
    }

    /// <summary>
    /// 子弹初始伤害和级别关系
    /// </summary>
    /// <param name="bulletLevel"></param>
    /// <returns></returns>
    public static int GetBulletPower(int bulletLevel)
    {
        // Power doubles each level, 2 to the power (level - 1); any level outside 1 to 5 gives 0.
        switch (bulletLevel)
        {
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 4;
            case 4:
                return 8;
            case 5:
                return 16;
        }
        return 0;
    }
}
