/*
 * A singleton holding the player's saved progress and the per-level counters, persisted through
 * PlayerPrefs. Unlocked bullet IDs are stored comma-separated, bullet powers as comma-separated
 * "id:power" pairs, and each bullet's Chessboard under "dictChessboard" plus the bullet ID.
 * InitData loads the scalar values, the unlock list and the power dictionary. Boards are loaded
 * lazily by GetChessboard and written by SaveData or SaveChessboard. ResetLevelData starts a
 * level, and HurtWall drains its HP.
 */
using Config;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// 游戏管理器
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// 金币量
    /// 在获取金币展示时使用
    /// </summary>
    public int goldNum;
    /// <summary>
    /// 当前关卡
    /// </summary>
    public int currLevel = 1;
    /// <summary>
    /// 墙壁总HP
    /// </summary>
    public int wallTotalHP = 10;
    /// <summary>
    /// 本局消耗的步数
    /// </summary>
    public int currStep;
    /// <summary>
    /// 本局游戏剩余HP
    /// </summary>
    public int currLevelWallHP = 10;
    /// <summary>
    /// 本局获得的金币量
    /// </summary>
    public int currLevelGetGoldNum;
    /// <summary>
    /// 本局合成的箱子数量
    /// </summary>
    public int totalBoxNum;
    /// <summary>
    /// 本局碰撞到墙壁的箱子数量
    /// </summary>
    public int missBoxNum;
    /// <summary>
    /// 剩余步数
    /// </summary>
    public int sgRemainStep;
    /// <summary>
    /// 解锁的子弹列表
    /// </summary>
    public List<int> listUnlockBullet = new List<int>();
    /// <summary>
    /// 子弹威力的字典
    /// </summary>
    public Dictionary<int, int> dictBulletPower = new Dictionary<int, int>();
    /// <summary>
    /// 棋盘的字典
    /// 每个子弹对应一个棋盘
    /// </summary>
    public Dictionary<int, Chessboard> dictChessboard = new Dictionary<int, Chessboard>();
    /// <summary>
    /// 引导的步数
    /// </summary>
    public int guideStep;

    /// <summary>
    /// Missing keys fall back to 0 gold, level 1, 10 wall HP and 10 remaining steps. int.Parse
    /// throws on a malformed saved list.
    /// </summary>
    public void InitData()
    {
        goldNum = PlayerPrefs.GetInt("goldNum", 0);

        currLevel = PlayerPrefs.GetInt("currLevel", 1);
        wallTotalHP = PlayerPrefs.GetInt("wallTotalHP", 10);

        sgRemainStep = PlayerPrefs.GetInt("sgRemainStep", 10);

        string strUnlockBullet = PlayerPrefs.GetString("listUnlockBullet", string.Empty);
        guideStep = PlayerPrefs.GetInt("guideStep", 0);
        listUnlockBullet.Clear();
        // Bullet 1 is always unlocked, even with no save; later IDs that repeat are skipped.
        listUnlockBullet.Add(1);
        if (!string.IsNullOrEmpty(strUnlockBullet))
        {
            string[] arrBullet = strUnlockBullet.Split(',');
            for (int i = 0; i < arrBullet.Length; i++)
            {
                int bulletID = int.Parse(arrBullet[i]);
                if (!listUnlockBullet.Contains(bulletID))
                {
                    listUnlockBullet.Add(bulletID);
                }
            }
        }

        string strBulletPower = PlayerPrefs.GetString("dictBulletPower", string.Empty);
        if (!string.IsNullOrEmpty(strBulletPower))
        {
            string[] arrStrKV = strBulletPower.Split(',');
            for (int i = 0; i < arrStrKV.Length; i++)
            {
                string[] arrKV = arrStrKV[i].Split(':');
                if (arrKV.Length < 2)
                {
                    continue;
                }

                int bulletID = int.Parse(arrKV[0]);
                int power = int.Parse(arrKV[1]);
                // The power dictionary is not cleared first, so entries already present in memory
                // win over the saved values for the same ID.
                if (!dictBulletPower.ContainsKey(bulletID))
                {
                    dictBulletPower.Add(bulletID, power);
                }
            }
        }
    }

    /// <summary>
    /// Writes every persisted value and each cached board, then flushes to disk. Boards never
    /// fetched through GetChessboard are not rewritten.
    /// </summary>
    public void SaveData()
    {
        PlayerPrefs.SetInt("goldNum", goldNum);
        PlayerPrefs.SetInt("currLevel", currLevel);
        PlayerPrefs.SetInt("wallTotalHP", wallTotalHP);

        PlayerPrefs.SetInt("sgRemainStep", sgRemainStep);
        PlayerPrefs.SetInt("guideStep", guideStep);

        string strBulletUnlock = string.Empty;
        for (int i = 0; i < listUnlockBullet.Count; i++)
        {
            if (i > 0)
            {
                strBulletUnlock += ",";
            }
            strBulletUnlock += listUnlockBullet[i];
        }
        PlayerPrefs.SetString("listUnlockBullet", strBulletUnlock);

        string strBulletPower = string.Empty;
        foreach (var key in dictBulletPower.Keys)
        {
            // The separator is added only after the first pair; pairs without ':' are skipped on
            // load.
            if (!string.IsNullOrEmpty(strBulletPower))
            {
                strBulletPower += ",";

            }
            strBulletPower += key + ":" + dictBulletPower[key];
        }
        PlayerPrefs.SetString("dictBulletPower", strBulletPower);

        foreach (var key in dictChessboard.Keys)
        {
            var chessboard = dictChessboard[key];
            string strChessboard = chessboard.GetStringData();
            PlayerPrefs.SetString("dictChessboard" + key, strChessboard);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Blanks each unlocked bullet's saved board, so the next fresh load builds a random board.
    /// Boards already cached in dictChessboard are untouched, and PlayerPrefs.Save is not called
    /// here.
    /// </summary>
    public void ClearSavedChessboard()
    {
        for (int i = 0; i < listUnlockBullet.Count; i++)
        {
            PlayerPrefs.SetString("dictChessboard" + listUnlockBullet[i], string.Empty);
        }
    }

    /// <summary>
    /// 外部调用保存棋盘数据
    /// </summary>
    /// <param name="key"></param>
    /// <param name="chessboard"></param>
    public void SaveChessboard(int key, Chessboard chessboard)
    {
        // Saves the remaining steps together with a single board and flushes, as a lighter write
        // than SaveData.
        PlayerPrefs.SetInt("sgRemainStep", sgRemainStep);
        string strChessboard = chessboard.GetStringData();
        PlayerPrefs.SetString("dictChessboard" + key, strChessboard);

        PlayerPrefs.Save();
    }
    /// <summary>
    /// 检查是否有可解锁的子弹
    /// </summary>
    /// <returns></returns>
    public bool HasCanUnlockBullet()
    {
        CfgBullet bullet;
        for (int i = 0; i < CfgBullet.listAll.Count; i++)
        {
            bullet = CfgBullet.listAll[i];
            if (listUnlockBullet.Contains(bullet.id))
            {
                continue;
            }

            // Returns true as soon as one locked bullet from CfgBullet.listAll is both affordable
            // and allowed at the current level.
            if (goldNum >= bullet.unlock_cost
                && currLevel >= bullet.unlock_level)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 获取子弹伤害
    /// </summary>
    /// <param name="bulletId"></param>
    /// <returns></returns>
    public int GetBulletPower(int bulletId)
    {
        if (dictBulletPower.ContainsKey(bulletId))
        {
            return dictBulletPower[bulletId];
        }
        // Bullets with no stored power use 16.
        return 16;
    }
    /// <summary>
    /// 设置子弹伤害
    /// </summary>
    /// <param name="bulletId"></param>
    /// <param name="power"></param>
    public void SetBulletPower(int bulletId, int power)
    {
        // Insert or overwrite in memory only; persisted on the next SaveData.
        if (dictBulletPower.ContainsKey(bulletId))
        {
            dictBulletPower[bulletId] = power;
        }
        else
        {
            dictBulletPower.Add(bulletId, power);
        }
    }
    /// <summary>
    /// 每局开始时重置游戏数据
    /// </summary>
    public void ResetLevelData() {
        currStep = 0;
        // The level's wall HP starts from the persisted total, so upgrades to wallTotalHP take
        // effect at the next level.
        currLevelWallHP = wallTotalHP;
        currLevelGetGoldNum = 0;
        totalBoxNum = 0;
        missBoxNum = 0;
    }
    /// <summary>
    /// 墙壁受击
    /// </summary>
    /// <param name="damage"></param>
    public void HurtWall(int damage)
    {
        // Zero or negative damage is ignored completely: no miss counted, no HP change, no effect
        // or sound.
        if (damage <= 0) {
            return;
        }

        // Counts every damaging hit, including those that land after HP has reached 0.
        missBoxNum++;
        currLevelWallHP -= damage;
        // HP is clamped at 0 and the result panel opens after a 1 second delay, unless the day was
        // quit or restarted meanwhile; a later hit while at 0 schedules another delayed open.
        if (currLevelWallHP <= 0) {
            currLevelWallHP = 0;
            TimerUtil.SetTimeOut(1f, () =>
            {
                if (GamePanel.Panel != null && GamePanel.Panel.currState == GamePanel.State.Over)
                    UIManager.Instance.FindOrOpenScene<ResultPanel>();
            });
        }
        // Each hit shows the wall-hurt effect and plays the "lost" speech, regardless of the
        // remaining HP.
        GamePanel panelGame = UIManager.Instance.FindScene<GamePanel>();
        panelGame.ShowWallHurt(damage);
        SoundSystem.Instance.PlaySpeech("lost");
    }
    /// <summary>
    /// 获取棋盘
    /// 1、子弹ID相同共用一个棋盘
    /// 2、修改自身后需要调用保存
    /// </summary>
    /// <param name="bulletId"></param>
    /// <returns></returns>
    public Chessboard GetChessboard(int bulletId)
    {
        // The first request for a bullet ID reads its saved string and builds the board; later
        // requests return the same cached instance, so changes persist only after SaveChessboard
        // or SaveData.
        if (!dictChessboard.ContainsKey(bulletId))
        {
            string strChessboard = PlayerPrefs.GetString("dictChessboard" + bulletId, string.Empty);
            Chessboard chessboard = new Chessboard(strChessboard);
            dictChessboard.Add(bulletId, chessboard);
        }
        return dictChessboard[bulletId];
    }
}
