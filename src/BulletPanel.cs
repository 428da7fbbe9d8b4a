/*
 * Bullet selection panel that builds one row per entry in CfgBullet.listAll by cloning a hidden
 * template row. In each row it shows either a level-up, an unlock or a locked button, and it shows
 * the total power and training points from GameManager. InitBullet fills the per-row lists in
 * listAll order, and RefreshUI indexes them by that same position, so InitBullet must run first
 * and listAll must keep its order. Unlocking spends gold, saves, refreshes this panel and
 * MainPanel, then opens NewBullet. Clicking a head opens BulletInfo, and level-up opens
 * SubGamePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI;
using UnityEngine.Events;
using Config;

//子弹选择面板
public class BulletPanel : UIScene
{
	public BulletPanel () {}

	public override string PrefabPath {
		get {
			return "UI/Panel/Main/BulletPanel";
		}
	}

	public override SceneGroup Group {
		get {
			return SceneGroup.FIRST;
		}
	}

    private Transform transListRoot;
    /// <summary>
    /// Template row; its Name text is rewritten before each clone so that each copy carries its own
    /// name.
    /// </summary>
    private GameObject goMemberPrefab;
    /// <summary>
    /// These four lists run in parallel: index i always belongs to CfgBullet.listAll[i].
    /// </summary>
    private List<GameObject> listGoBtnLevelUp = new List<GameObject>();
    private List<GameObject> listGoBtnUnlock = new List<GameObject>();
    private List<GameObject> listGoBtnLocked = new List<GameObject>();
    private List<Text> listTxtDesc = new List<Text>();
    private Text txtPower;
    private Text txtStep;

    protected override void OnUIResLoaded ()
	{
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UIManager>.Instance.fullScreenSize.y));
        Button btnClose = this.rootTransform.Find("Group/BtnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(BtnCloseClick);

        transListRoot = rootTransform.Find("Group/members");
        goMemberPrefab = rootTransform.Find("Group/members/member").gameObject;
        // Hidden so the template itself, which sits under the list root, is not shown as an extra
        // row; each clone is re-activated.
        goMemberPrefab.SetActive(false);
        txtPower = rootTransform.Find("Group/TxtPower").GetComponent<Text>();
        txtStep = rootTransform.Find("Group/TxtStep").GetComponent<Text>();

        // Must come before RefreshUI, which indexes the lists that InitBullet fills.
        InitBullet();
        RefreshUI();
    }

    void InitBullet()
    {
        Text txtName = goMemberPrefab.transform.Find("Name").GetComponent<Text>();
        for (int i = 0; i < CfgBullet.listAll.Count; i++)
        {
            txtName.text = CfgBullet.listAll[i].name;
            // A fresh local on each iteration, so each click lambda captures its own id rather
            // than the shared loop counter.
            int id = CfgBullet.listAll[i].id;
            GameObject go = Object.Instantiate(goMemberPrefab);
            listTxtDesc.Add(go.transform.Find("Desc").GetComponent<Text>());
            Image head = go.transform.Find("Head").GetComponent<Image>();
            // Row icons come from the Bullet resource folder, while BulletInfo uses BulletBody.
            Sprite sp = Resources.Load("Bullet/" + CfgBullet.listAll[i].icon, typeof(Sprite)) as Sprite;
            head.overrideSprite = sp;
            go.transform.Find("Head").GetComponent<Button>().onClick.AddListener(() => {OnClickHead(id);});
            GameObject subGo = go.transform.Find("Btn1").gameObject;
            listGoBtnLevelUp.Add(subGo);
            Button btnLevelUp = subGo.GetComponent<Button>();
            btnLevelUp.onClick.AddListener(() => {OnClickLevelUp(id);});

            subGo = go.transform.Find("Btn2").gameObject;
            listGoBtnUnlock.Add(subGo);
            Button btnUnlock = subGo.GetComponent<Button>();
            btnUnlock.onClick.AddListener(() => {OnClickUnlock(id);});

            // Btn3 gets no click listener; it only displays the unlock day set below.
            subGo = go.transform.Find("Btn3").gameObject;
            listGoBtnLocked.Add(subGo);

            go.SetActive(true);
            Text txtUnlockLevel = subGo.transform.Find("Text").GetComponent<Text>();
            txtUnlockLevel.text = "第" + CfgBullet.listAll[i].unlock_level + "天解锁";

            RectTransform tfm = go.transform as RectTransform;
            tfm.SetParent(transListRoot);
            tfm.localScale = Vector3.one;
            // Rows stack downward 80 units apart: row 0 sits at 0, and row 2 sits at -160.
            tfm.anchoredPosition3D = Vector3.down * i * 80;
        }
    }
    
    public void RefreshUI()
    {
        GameManager gm = Singleton<GameManager>.Instance;
        int power = 0;
        for (int i = 0; i < CfgBullet.listAll.Count; i++)
        {
            CfgBullet cfg = CfgBullet.listAll[i];
            //是否解锁
            bool unlocked = gm.listUnlockBullet.Contains(cfg.id);
            // At most one of the three buttons is shown. Unlocked shows level-up. Locked with
            // unlock_level at or below currLevel shows unlock. Otherwise the locked button shows;
            // for example, currLevel 3 and unlock_level 5 give locked.
            listGoBtnLevelUp[i].SetActive(unlocked);
            listGoBtnUnlock[i].SetActive(!unlocked && cfg.unlock_level <= gm.currLevel);
            listGoBtnLocked[i].SetActive(!unlocked && cfg.unlock_level > gm.currLevel);
            // Every row shows its own power, but only unlocked bullets add to the total.
            listTxtDesc[i].text = cfg.desc + " ( 战斗力：" + GameMath.GetBulletPower(cfg) + " ) ";
            if (unlocked)
            {
                power += GameMath.GetBulletPower(cfg);
            }
        }
        txtPower.text = "总战斗力：" + power;
        txtStep.text = "训练点：" + gm.sgRemainStep;
    }

    void OnClickLevelUp(int id)
    {
        SubGamePanel pnl = Singleton<UIManager>.Instance.FindOrOpenScene<SubGamePanel> ();
        pnl.SetBulletId(id);
    }

    //解锁
    void OnClickUnlock(int id)
    {
        CfgBullet cfg = CfgBullet.Get(id);
        // Equal amounts are allowed: with 100 gold and a cost of 100 the unlock succeeds and gold
        // drops to 0.
        if (cfg.unlock_cost > Singleton<GameManager>.Instance.goldNum)
        {
            SysInfoPanel.OpenWith("爱心不足，需要:" + cfg.unlock_cost, 1);
            return;
        }
        // The unlock button is only visible for ids not yet in this list.
        Singleton<GameManager>.Instance.listUnlockBullet.Add(id);
        Singleton<GameManager>.Instance.goldNum -= cfg.unlock_cost;
        // Saves after both the unlock list and the gold total have changed.
        Singleton<GameManager>.Instance.SaveData();
        RefreshUI();
        MainPanel mPanel = Singleton<UIManager>.Instance.FindScene<MainPanel>();
        mPanel.UpdateInfo();
        NewBullet.OpenWith(id);
		SoundSystem.Instance.PlayUI("NewBullet");
	}

    //显示子弹描述
    void OnClickHead(int id)
    {
        BulletInfo panel = Singleton<UIManager>.Instance.FindOrOpenScene<BulletInfo>();
        panel.SetInfo(id);
		SoundSystem.Instance.PlayUI("button_01");
	}

    void BtnCloseClick()
    {
        Singleton<UIManager>.Instance.CloseScene(this);
		SoundSystem.Instance.PlayUI("button_02");
	}

    protected override void OnClose()
    {
        base.OnClose();
    }

}
