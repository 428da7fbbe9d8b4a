/*
 * Runs one day of a turn-based bounce shooter inside a UI scene: each turn a new row of monsters
 * is spawned and everything slides down, bullets bounce off the zone's sides and top and off
 * monsters, and the turn ends once no fired bullet is left. Tick drives a state machine keyed on
 * stateOverTime, which ChangeToState zeroes so that each state's first frame can do one-time
 * setup. Tick has no case for WaitLine, so leaving it takes a public ChangeToState call. Monsters,
 * bullets and coin effects are pooled in paired active and cache lists. Level, step, wall HP and
 * gold live in GameManager, which other panels read and change too. A transition overlay that
 * grows or shrinks in Tick freezes the game loop while it moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Purchasing;

public class GamePanel : UI.UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Main/GamePanel"; } }
    public override UI.SceneGroup Group { get { return UI.SceneGroup.FIRST; } }
    public static GamePanel Panel { get; private set; }
    /// <summary>
    /// Changed only through ChangeToState, which also zeroes stateOverTime.
    /// </summary>
    public State currState { get; private set; }
    public enum State { GenMonster, WaitLine, Fire, Over }

    /// <summary>
    /// Set by the back button and cleared by the pause panel or ResetPanel. While true, Tick runs
    /// only the overlay transition, so monsters, bullets, coins and stateOverTime all freeze.
    /// </summary>
    public bool pause;

    // 瞄准线
    private LineDrawer line;

    // 发射点
    private Transform transFirer;
    // 下个发射点
    private RectTransform transFirerPoint;
    // 当前状态的停留时间
    private float stateOverTime;

    // 怪物克隆体
    private Transform transMonsterClone;
    // 子弹克隆体
    private Transform transBulletClone;
    /// <summary>
    /// Read in OnUIResLoaded only. CreateBullet sets each bullet's sprite through the bullet's own
    /// Image component.
    /// </summary>
    private Image imgBulletClone;

    // 生成怪物或子弹的Group根
    private Transform avatarRoot;

    // 怪物列表
    private List<Monster> listMonsters = new List<Monster>();
    /// <summary>
    /// Recycled monsters wait here for CreateMonster. RemoveDeadMonster and RemoveAllMonster move
    /// monsters from listMonsters into this list, and CreateMonster takes them back out.
    /// </summary>
    private List<Monster> listMonsterCache = new List<Monster>();

    // 发射子弹列表
    private List<Bullet> listBulletsFire = new List<Bullet>();
    /// <summary>
    /// Pool for fired bullets, filled by RemoveAllBullets and by the Fire state when a bullet
    /// finishes, and drained by CreateBullet.
    /// </summary>
    private List<Bullet> listBulletsFireCache = new List<Bullet>();

    // 发射点X坐标
    private float currFirerX;
    // 下回合发射点X坐标
    private float nextFirerX = int.MaxValue;

    // 关卡信息
    private Text txtInfo;
    private Text txtLevel;
    private Text txtMoney;
    private Text txtWallHP;
    private Text txtWallHPHurt;
    private Text txtPower;
    private RectTransform transformWallHP;
    private Animator animatorTextWallHurt;
    /// <summary>
    /// One image per step of the day, found as po1 to po20 and indexed from zero. SetHeadInfo
    /// lights the first currStep of them.
    /// </summary>
    private List<Image> listPoImg = new List<Image>();
    private GameObject goAddMoneyEffectPrefab;
    /// <summary>
    /// Coin icons still flying toward the money counter, moved each frame by UpdateAddMoneyEffect.
    /// </summary>
    private List<RectTransform> listAddMoneyEffect = new List<RectTransform>();
    /// <summary>
    /// Coins that have arrived are parked here for reuse by ShowAddMoneyEffect.
    /// </summary>
    private List<RectTransform> listAddMoneyEffectCache = new List<RectTransform>();
    /// <summary>
    /// Overwritten in OnUIResLoaded with a point 80 units above the money counter's parent.
    /// </summary>
    private Vector2 addMoneyEffectEndPos = new Vector2(1, 1);
    

    // 发射区域边界
    public Vector2 zoneMin { get; private set; }
    /// <summary>
    /// Copied from FireZone's offsetMin and offsetMax. The reflection tests and GetEndPos compare
    /// bullet and probe positions directly against these bounds.
    /// </summary>
    public Vector2 zoneMax { get; private set; }

    //转场效果
    private RectTransform imgTurnAim;
    //0，等待 -1 等待下滑，1，等待上滑
    private int waitTurnDir;

    /// <summary>
    /// Resets level data before anything reads it, so the day and gold texts show the fresh values.
    /// It then caches child objects by path. ResetPanel runs after Panel is set and after the line
    /// drawer exists.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        Singleton<GameManager>.Instance.ResetLevelData();

        goAddMoneyEffectPrefab = rootTransform.Find("Decorate/HeadPlane/Money/icon").gameObject;
        txtInfo = rootTransform.Find("TxtInfo").GetComponent<Text>();
        txtLevel = rootTransform.Find("Decorate/HeadPlane/Level").GetComponent<Text>();
        txtLevel.text = "DAY " + Singleton<GameManager>.Instance.currLevel;
        txtMoney = rootTransform.Find("Decorate/HeadPlane/Money/moneyNum").GetComponent<Text>();
        txtMoney.text = Singleton<GameManager>.Instance.goldNum.ToString();
        addMoneyEffectEndPos = txtMoney.rectTransform.parent.localPosition + new Vector3(0, 80);
        txtWallHP = rootTransform.Find("TextLife").GetComponent<Text>();
        txtWallHPHurt = rootTransform.Find("TextHurt").GetComponent<Text>();
        txtWallHPHurt.text = string.Empty;
        txtPower = rootTransform.Find("Decorate/DownPlane/Attack/AttackNum").GetComponent<Text>();
        transformWallHP = rootTransform.Find("life") as RectTransform;
        animatorTextWallHurt = rootTransform.Find("TextHurt").GetComponent<Animator>();

        // Width is fixed at 750. Height is 1334 or the full screen height if that is taller, so a
        // reported height of 1624 gives 750 by 1624.
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

        BindButtonClickEvent();

        transFirer = rootTransform.Find("ImgFirer");
        transFirerPoint = rootTransform.Find("Point") as RectTransform;

        RectTransform fireZone = rootTransform.Find("FireZone").GetComponent<RectTransform>();
        zoneMin = fireZone.offsetMin;
        zoneMax = fireZone.offsetMax;

        transMonsterClone = rootTransform.Find("Monster");
        transBulletClone = rootTransform.Find("Bullet");
        imgBulletClone = transBulletClone.GetComponent<Image>();
        avatarRoot = rootTransform.Find("AvatarRoot");
        Transform transLine = rootTransform.Find("ImgFirer/Line");

        imgTurnAim = rootTransform.Find("TurnAim").GetComponent<RectTransform>();
        // The overlay starts fully grown at 1500. With waitTurnDir -1, Tick shrinks it by 2000 per
        // second down to 55.2 and then hides it, which takes about 0.72 s. The back button and
        // StartClose are ignored until it finishes.
        imgTurnAim.sizeDelta = new Vector2(750, 1500); 
        waitTurnDir = -1;

        // Exactly twenty step markers, matching the cap of 20 steps in GenMonster.
        for (int i = 1; i <= 20; i++)
        {
            listPoImg.Add(rootTransform.Find("Decorate/HeadPlane/po/po" + i).GetComponent<Image>());
        }

        line = new LineDrawer();
        line.Init(transLine);

        // Exposes the live panel through the static property; OnClose sets it back to null.
        Panel = this;

        ResetPanel();
        InitBullet();

        SoundSystem.Instance.PlayBGMusic("Bgm02");
        AdMobUtil.SetBannerShow(false);
    }

    private void BindButtonClickEvent()
    {
        Button btnBack = rootTransform.Find("BtnBack").GetComponent<Button>();
        btnBack.onClick.AddListener(BtnBackClick);
    }

    /// <summary>
    /// Clones the hidden template icon once per unlocked bullet, in config order, and sums those
    /// bullets' power into the attack text. Locked bullets add neither an icon nor power, so with
    /// none unlocked the text shows 0.
    /// </summary>
    private void InitBullet()
    {
        var goBulletIconClone = rootTransform.Find("Decorate/DownPlane/MenberGroup/bullet").gameObject;
        goBulletIconClone.SetActive(false);

        var listBullet = Config.CfgBullet.listAll;
        int totalPower = 0;
        for (int i = 0; i < listBullet.Count; i++)
        {
            int bulletId = listBullet[i].id;
            if (!Singleton<GameManager>.Instance.listUnlockBullet.Contains(bulletId))
            {
                continue;
            }

            var go = GameObject.Instantiate(goBulletIconClone);
            go.SetActive(true);
            go.transform.SetParent(goBulletIconClone.transform.parent);
            // SetParent keeps the world transform by default, so local scale and position are
            // reset here to sit in the group's layout. CreateMonster and CreateBullet do the same
            // for their clones.
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            var img = go.GetComponent<Image>();
            img.overrideSprite = Singleton<ResManager>.Instance.GetSprite("Bullet/" + listBullet[i].icon);

            totalPower += GameMath.GetBulletPower(listBullet[i]);
        }

        txtPower.text = totalPower.ToString();
    }

    /// <summary>
    /// Restarts the day's board and sets both firer X values to the same random integer.
    /// Random.Range with ints excludes its maximum, so the value falls in -260 to 259. Because
    /// current and next X match, the first GenMonster slide leaves the firer where it stands.
    /// </summary>
    public void ResetPanel()
    {
        currFirerX = nextFirerX = UnityEngine.Random.Range(-260, 260);
        transFirerPoint.anchoredPosition = new Vector2(nextFirerX, -1156);

        txtWallHP.text = Singleton<GameManager>.Instance.currLevelWallHP.ToString();
        // Bar height grows linearly with wall HP: 1 HP gives 110 and full HP gives 308. For
        // example, 5 of 9 HP gives proc 0.5 and height 209.
        float proc = (Singleton<GameManager>.Instance.currLevelWallHP - 1) / (float)(Singleton<GameManager>.Instance.wallTotalHP - 1);
        transformWallHP.sizeDelta = new Vector2(81, 110 + 198 * proc);

        for (int i = 1; i <= 20; i++)
        {
            listPoImg[i - 1].color = Color.black;
        }

        RemoveAllMonster();
        RemoveAllBullets();

        ChangeToState(State.GenMonster);

        pause = false;
    }

    /// <summary>
    /// Restores the menu music and clears the static Panel. If the tutorial is at step 3, it hands
    /// over to the main panel's guide.
    /// </summary>
    protected override void OnClose()
    {
        SoundSystem.Instance.PlayBGMusic("Bgm01");

        base.OnClose();

        Panel = null;
        if (Singleton<GameManager>.Instance.guideStep == 3)
        {
            var panel = Singleton<UI.UIManager>.Instance.FindScene<MainPanel>();
            panel.ShowGuideStep3();
        }

        AdMobUtil.SetBannerShow(true);
    }

    /// <summary>
    /// Ignored while the overlay is moving. Otherwise it pauses the loop, clears the aiming line
    /// and opens the pause menu, whose buttons clear pause again.
    /// </summary>
    private void BtnBackClick()
    {
        if (waitTurnDir != 0)
        {
            return;
        }

        pause = true;
        line.Clear();
        Singleton<UI.UIManager>.Instance.FindOrOpenScene<LevelPausePanel>();
    }

    public void ShowWallHurt(int damage)
    {
        SoundSystem.Instance.PlayUI("lost");
        
        // Restarts the hurt animation from normalized time 0, so back-to-back hits replay it from
        // the start.
        animatorTextWallHurt.Play("-1", 0, 0);
        txtWallHPHurt.text = "-" + damage;
    }

    // 更新发射点位置
    private void ResetFirerPosition(float lerp)
    {
        // A lerp of 0 gives currFirerX and 1 gives nextFirerX. For example, current -100, next 200
        // and lerp 0.5 give 50.
        float px = currFirerX + (nextFirerX - currFirerX) * lerp;
        transFirer.localPosition = new Vector3(px, -1155, 0);
    }

    // 生成怪物
    private int GenMonster()
    {
        // Advances the day by one step, up to 20, and spawns that step's row. It returns the
        // highest monster type spawned, or 0 when nothing is spawned: past step 20, no configured
        // row, or all slots empty.
        int maxCfgMonsterType = 0;

        var gMgr = Singleton<GameManager>.Instance;
        if (gMgr.currStep >= 20)
        {
            return maxCfgMonsterType;
        }

        gMgr.currStep += 1;

        // A day of 0 or below is raised to 1 before the config level is looked up.
        if (gMgr.currLevel <= 0)
        {
            gMgr.currLevel = 1;
        }

        int currUseConfigLevel = GameMath.GetCurrUseConfigLevel();
        int[] cfgMonsterIds = Config.CfgLevel.GetStepMonster(currUseConfigLevel, gMgr.currStep);
        if (cfgMonsterIds == null)
        {
            return maxCfgMonsterType;
        }

        for (int i = 0; i < cfgMonsterIds.Length; i++)
        {
            // A zero id marks an empty slot. Each other id is spawned with SetPos(0, i), where i
            // is its slot index, and counted in totalBoxNum.
            if (cfgMonsterIds[i] == 0)
            {
                continue;
            }
            gMgr.totalBoxNum += 1;

            Monster mon = CreateMonster();
            mon.Init(cfgMonsterIds[i], gMgr.currLevel);
            listMonsters.Add(mon);
            mon.type = 1;

            mon.SetPos(0, i);

            Config.CfgMonster cmon = Config.CfgMonster.Get(cfgMonsterIds[i]);
            maxCfgMonsterType = maxCfgMonsterType < cmon.type ? cmon.type : maxCfgMonsterType;
        }

        return maxCfgMonsterType;
    }

    private Monster CreateMonster()
    {
        Monster mon = null;
        // Reuses the oldest cached monster without resetting it here; GenMonster's Init and SetPos
        // then set it up.
        if (listMonsterCache.Count > 0)
        {
            mon = listMonsterCache[0];
            listMonsterCache.RemoveAt(0);
            return mon;
        }

        var trans = GameObject.Instantiate(transMonsterClone);
        trans.SetParent(avatarRoot);
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        mon = new Monster(trans as RectTransform);
        return mon;
    }

    // 设置头部信息
    private void SetHeadInfo()
    {
        var gMgr = Singleton<GameManager>.Instance;

        for (int i = 0; i < listPoImg.Count; i++)
        {
            // For example, currStep 3 turns markers 0 to 2 white and leaves the rest black.
            listPoImg[i].color = i < gMgr.currStep ? Color.white : Color.black;
        }

        txtLevel.text = "DAY " + gMgr.currLevel;
    }

    /// <summary>
    /// Takes a coin from the cache, or clones the money icon under the icon's grandparent. It then
    /// places the coin at pos and adds it to the flight list. A boss kill shows a larger coin, at
    /// scale 0.7 instead of 0.4.
    /// </summary>
    public void ShowAddMoneyEffect(Vector2 pos, bool isBoss)
    {
        RectTransform eftCache = null;
        if (listAddMoneyEffectCache.Count > 0)
        {
            eftCache = listAddMoneyEffectCache[0];
            listAddMoneyEffectCache.RemoveAt(0);
        }
        else
        {
            var go = GameObject.Instantiate(goAddMoneyEffectPrefab);
            eftCache = go.transform as RectTransform;
            eftCache.SetParent(goAddMoneyEffectPrefab.transform.parent.parent);
        }
        eftCache.anchoredPosition3D = pos;
        eftCache.localScale = Vector3.one * (isBoss ? 0.7f : 0.4f);
        listAddMoneyEffect.Add(eftCache);
    }

    private void UpdateAddMoneyEffect()
    {
        for (int i = 0; i < listAddMoneyEffect.Count; i++)
        {
            var dir = addMoneyEffectEndPos - listAddMoneyEffect[i].anchoredPosition;
            float dist = dir.magnitude;
            dir.Normalize();

            // Each frame a coin moves 10% of its remaining distance, but at least 3 units. For
            // example, 500 away moves 50. The step overshoots only once the coin is closer than 3
            // units. The coin is then parked at y 9999, cached, and the money text is refreshed
            // from GameManager.
            float speed = dist * 0.1f;
            speed = speed < 3f ? 3f : speed;
            if (speed > dist)
            {
                listAddMoneyEffectCache.Add(listAddMoneyEffect[i]);
                listAddMoneyEffect[i].anchoredPosition = Vector2.up * 9999;
                listAddMoneyEffect.RemoveAt(i);
                // Steps back after RemoveAt so the element that slid into slot i is not skipped.
                // RemoveDeadMonster and the Fire loop use the same pattern.
                i--;

                txtMoney.text = Singleton<GameManager>.Instance.goldNum.ToString();
            }
            else
            {
                listAddMoneyEffect[i].anchoredPosition += dir * speed;
            }
        }
    }

    // 移除死亡的怪物
    private void RemoveDeadMonster()
    {
        for (int i = 0; i < listMonsters.Count; i++)
        {
            // Dead monsters stay in listMonsters after their blood drops to 0 and are only
            // recycled here, at the start of the next GenMonster.
            if (listMonsters[i].blood <= 0)
            {
                listMonsters[i].Recycle();
                listMonsterCache.Add(listMonsters[i]);
                listMonsters.RemoveAt(i);
                i--;
            }
        }
    }

    // 移除全部怪物
    private void RemoveAllMonster()
    {
        for (int i = 0; i < listMonsters.Count; i++)
        {
            listMonsters[i].Recycle();
        }
        listMonsterCache.AddRange(listMonsters);
        listMonsters.Clear();
    }

    // 移除全部子弹
    private void RemoveAllBullets()
    {
        for (int i = 0; i < listBulletsFire.Count; i++)
        {
            listBulletsFire[i].Recycle();
        }
        // Bullets are recycled one by one first and then moved to the cache in a single step,
        // leaving the fired list empty.
        listBulletsFireCache.AddRange(listBulletsFire);
        listBulletsFire.Clear();
    }

    // 怪物向下移动
    private void MonsterGoToNextPos(float lerp)
    {
        // Adds up the wall damage each monster returns from its move and applies it in one
        // HurtWall call. The GenMonster state calls this on every frame of its slide, so each
        // call's return counts.
        int totalHurt = 0;

        for (int i = 0; i < listMonsters.Count; i++)
        {
            totalHurt += listMonsters[i].GoToNextPos(lerp);
        }

        Singleton<GameManager>.Instance.HurtWall(totalHurt);
    }

    public void CreateBullet(int id, Vector2 dir)
    {
        // A cached bullet is reused, but its damage, start position, direction and sprite are
        // always set again from config. It starts at the firer's current local position.
        Bullet b = null;
        if (listBulletsFireCache.Count > 0)
        {
            b = listBulletsFireCache[0];
            listBulletsFireCache.RemoveAt(0);
        }
        else
        {
            Transform trans = GameObject.Instantiate(transBulletClone);
            trans.SetParent(avatarRoot);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
            b = new Bullet(trans as RectTransform);
        }

        Config.CfgBullet cfg = Config.CfgBullet.Get(id);
        b.damage = GameMath.GetBulletPower(cfg);
        b.SetPosAndDir(transFirer.localPosition, dir);
        b.transform.GetComponent<Image>().overrideSprite = Singleton<ResManager>.Instance.GetSprite("Bullet/" + cfg.icon);
        listBulletsFire.Add(b);

        SoundSystem.Instance.PlayFight("go");
    }

    // 检测子弹是否撞击发射区域而改变方向
    public void TestBulletZoneReflect(Bullet bullet)
    {
        // Reflects only when the bullet is moving toward the wall it touches, so it cannot bounce
        // twice against the same side. The bottom edge is not checked, so bullets leave the zone
        // there.
        if (bullet.pos.x + Bullet.RADIUS >= zoneMax.x && bullet.dir.x > 0 ||
            bullet.pos.x - Bullet.RADIUS <= zoneMin.x && bullet.dir.x < 0)
        {
            // Side walls are checked before the top. A bullet touching a side and the top in the
            // same frame has only its x direction flipped on this call.
            bullet.dir.x = -bullet.dir.x;

            bullet.AddSpeedOnHit();
        }
        else if (bullet.pos.y + Bullet.RADIUS >= zoneMax.y && bullet.dir.y > 0)
        {
            bullet.dir.y = -bullet.dir.y;

            bullet.AddSpeedOnHit();
        }
    }

    // 检测子弹是否命中怪物而改变方向
    public bool TestMonsterHurtReflect(Bullet bullet)
    {
        // Handles at most one monster per call: the first one in list order that is alive, within
        // the sum of both radii, and approached by the bullet according to GameMath. A bullet
        // touching a monster but not moving toward it is passed over. The return value tells
        // whether a hit happened.
        for (int i = 0; i < listMonsters.Count; i++)
        {
            if (listMonsters[i].blood > 0 &&
                Vector2.Distance(listMonsters[i].pos, bullet.pos) <= listMonsters[i].radius + Bullet.RADIUS)
            {
                if (!GameMath.IsBulletMoveToMonster(bullet, listMonsters[i]))
                {
                    continue;
                }

                listMonsters[i].Hurt(bullet);
                GameMath.ResetBulletDirByMonster(bullet, listMonsters[i]);

                bullet.AddSpeedOnHit();
                return true;
            }
        }
        return false;
    }

    // 获取子弹结束坐标，比如撞到围墙
    public Vector2 GetEndPos(Vector2 startPos, Vector2 dir)
    {
        // Marches from startPos plus one unit along dir in steps of 2 units. It stops at the first
        // point outside the left, right or top bound, or touching a monster. For example, start
        // (0, -1000), dir (0, 1) and top 500 give 501.
        dir.Normalize();
        Vector2 next = startPos + dir;
        while (next.x < zoneMax.x &&
            next.x > zoneMin.x &&
            next.y < zoneMax.y &&
            !IsCloseToMonster(next))
        {
            next += dir * 2;
        }
        return next;
    }

    // 子弹线的终点判断是否靠近怪物
    private bool IsCloseToMonster(Vector2 pos)
    {
        for (int j = 0; j < listMonsters.Count; j++)
        {
            if (Vector2.Distance(listMonsters[j].pos, pos) <= listMonsters[j].radius + Bullet.RADIUS)
            {
                return true;
            }
        }
        return false;
    }

    private int GetAliveMonsterNum()
    {
        // Counts only monsters with blood above 0, since dead ones remain in the list until the
        // next GenMonster.
        int rval = 0;
        for (int i = 0; i < listMonsters.Count; i++)
        {
            if (listMonsters[i].blood > 0)
            {
                rval++;
            }
        }
        return rval;
    }

    public void StartClose()
    {
        // Does nothing while a transition is already running. Otherwise it shows the overlay and
        // sets it to grow; Tick closes the panel when the overlay reaches 1500.
        if (waitTurnDir != 0)
        {
            return;
        }

        imgTurnAim.gameObject.SetActive(true);

        waitTurnDir = 1;
    }

    /// <summary>
    /// Order per frame: overlay transition, pause check, aiming line, monster updates, state logic,
    /// coin flights, then the stateOverTime increase. The increase comes last, so a state's first
    /// Tick after ChangeToState sees exactly 0.
    /// </summary>
    public override void Tick(float delta)
    {
        if (waitTurnDir != 0)
        {
            // The overlay height moves 2000 units per second in the direction waitTurnDir gives: 1
            // to grow, -1 to shrink.
            float next = imgTurnAim.sizeDelta.y + delta * 2000 * waitTurnDir;

            if (waitTurnDir == 1 && next >= 1500)
            {
                waitTurnDir = 0;
                next = 1500;
                // Closes this scene and starts the main panel's opening. It returns before
                // resizing because the panel is already closed.
                Singleton<UI.UIManager>.Instance.CloseScene(this);
                var panel = Singleton<UI.UIManager>.Instance.FindOrOpenScene<MainPanel>();
                panel.StartOpen();
                return;
            }
            else if (waitTurnDir == -1 && next <= 55.2f)
            {
                imgTurnAim.gameObject.SetActive(false);

                waitTurnDir = 0;
                next = 55.2f;
            }

            imgTurnAim.sizeDelta = new Vector2(750, next);

            return;
        }

        if (pause)
        {
            return;
        }

        line.Tick(delta);

        for (int i = 0; i < listMonsters.Count; i++)
        {
            listMonsters[i].Update(delta);
        }

        switch (currState)
        {
            case State.GenMonster:
                if (stateOverTime == 0)
                {
                    // Runs once on entering GenMonster. It records where the firer now stands as
                    // the start of the slide, clears the dead, spawns the next row, places
                    // monsters at the slide start and refreshes the HUD.
                    currFirerX = transFirer.localPosition.x;

                    RemoveDeadMonster();
                    int maxCfgMonsterType = GenMonster();
                    MonsterGoToNextPos(0);

                    SetHeadInfo();

                    int aliveMonsterNum = GetAliveMonsterNum();

                    txtInfo.text = "怪物：" + aliveMonsterNum;

                    txtWallHP.text = Singleton<GameManager>.Instance.currLevelWallHP.ToString();
                    float proc = (Singleton<GameManager>.Instance.currLevelWallHP - 1) / (float)(Singleton<GameManager>.Instance.wallTotalHP - 1);
                    // Clamps the bar at 0 HP and hides its width. For example, 0 of 10 HP gives
                    // proc -1/9, which is raised to 0, and a width of 0.
                    proc = proc < 0 ? 0 : proc;
                    transformWallHP.sizeDelta = new Vector2(Singleton<GameManager>.Instance.currLevelWallHP == 0 ? 0 : 81, 110 + 198 * proc);

                    // Picks the spawn sound by the highest monster type in the row. Type 0, when
                    // nothing spawned, falls to box_01.
                    if (maxCfgMonsterType == 3)
                    {
                        SoundSystem.Instance.PlaySpeech("box_03");
                    }
                    else if (maxCfgMonsterType == 2)
                    {
                        SoundSystem.Instance.PlaySpeech("box_02");
                    }
                    else
                    {
                        SoundSystem.Instance.PlaySpeech("box_01");
                    }
                }
                else if (stateOverTime > 0.334f)
                {
                    // Once the slide has had about a third of a second, the day ends if the wall
                    // is down, or if all 20 steps are done with no monster alive. Otherwise play
                    // waits for aiming.
                    if (Singleton<GameManager>.Instance.currLevelWallHP <= 0 ||
                        Singleton<GameManager>.Instance.currStep >= 20 && GetAliveMonsterNum() == 0)
                    {
                        ChangeToState(State.Over);
                    }
                    else
                    {
                        ChangeToState(State.WaitLine);
                    }

                    // Snaps the firer to the chosen X and resets the sentinel, so the first bullet
                    // to finish in the next Fire phase picks the following position. The return
                    // skips the coin update and the timer for this frame.
                    transFirer.localPosition = new Vector3(nextFirerX, -1155, 0);
                    nextFirerX = int.MaxValue;
                    return;
                }
                else
                {
                    // The slide completes at one third of a second; for example, 0.2 s gives lerp
                    // 0.6.
                    float lerp = stateOverTime * 3;
                    lerp = lerp > 1 ? 1 : lerp;
                    lerp = lerp == 0 ? 0.1f : lerp;
                    ResetFirerPosition(lerp);
                    MonsterGoToNextPos(lerp);
                }
                break;

            case State.Fire:

                for (int i = 0; i < listBulletsFire.Count; i++)
                {
                    // A true result from Update marks the bullet as finished. The first bullet to
                    // finish this turn, while nextFirerX still holds int.MaxValue, sets the next
                    // firer X and moves the marker there.
                    if (listBulletsFire[i].Update(delta))
                    {
                        if (nextFirerX == int.MaxValue)
                        {
                            nextFirerX = listBulletsFire[i].transform.localPosition.x;
                            transFirerPoint.anchoredPosition = new Vector2(nextFirerX, -1156);
                        }

                        listBulletsFire[i].Recycle();
                        listBulletsFireCache.Add(listBulletsFire[i]);
                        listBulletsFire.RemoveAt(i);
                        i--;
                    }
                }

                // The turn ends only after a full second in Fire with no bullet left, so an empty
                // list during the first second does not end it.
                if (stateOverTime > 1 && listBulletsFire.Count == 0)
                {
                    SetHeadInfo();

                    int aliveMonsterNum = GetAliveMonsterNum();
                    txtInfo.text = "怪物：" + aliveMonsterNum;

                    if (Singleton<GameManager>.Instance.currStep >= 20 && aliveMonsterNum == 0)
                    {
                        ChangeToState(State.Over);
                    }
                    else
                    {
                        ChangeToState(State.GenMonster);
                    }
                    return;
                }
                break;

            case State.Over:

                // Runs once on entering Over. A win, meaning wall HP above 0, advances the day,
                // adds 10 to sgRemainStep and saves. Win or loss, the result panel is scheduled
                // one second later.
                if (stateOverTime == 0)
                {
                    if (Singleton<GameManager>.Instance.currLevelWallHP > 0)
                    {
                        Singleton<GameManager>.Instance.currLevel += 1;

                        Singleton<GameManager>.Instance.sgRemainStep += 10;
                        Singleton<GameManager>.Instance.SaveData();
                    }

                    // 打开通关界面
                    TimerUtil.SetTimeOut(1, () =>
                     {
                         // On a loss HurtWall's timer opens them too; a tap may have started the close,
                         // and the day may have been quit or restarted.
                         if (Panel == this && currState == State.Over && waitTurnDir == 0)
                             Singleton<UI.UIManager>.Instance.FindOrOpenScene<ResultPanel>();
                     });
                }

                break;
        }

        UpdateAddMoneyEffect();
        stateOverTime += delta;
    }

    // 切换状态
    public void ChangeToState(State state)
    {
        // Zeroing stateOverTime is what makes each state's stateOverTime == 0 branch run on its
        // next Tick.
        currState = state;
        stateOverTime = 0;
    }
}
