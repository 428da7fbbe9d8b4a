/*
 * Main menu screen that shows gold, the current day and one box per unlocked bullet, and routes
 * its buttons to other panels or to short info messages. On first load it also runs an intro story
 * and a tutorial: OnUIResLoaded starts the story, Tick fades its pictures on clicks and then
 * drives the saved guideStep through the guide bubbles, and ShowGuideStep3 is called from outside
 * to show the upgrade hint. Starting a day animates the TurnAim bar; waitTurnDir holds that
 * animation's state, and most buttons ignore clicks while it is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI;
using Config;

public class MainPanel : UIScene {

    Text txtMoney;
    Text txtBtn;

    GameObject goBulletRedPoint;
    RectTransform imgTurnAim;
    List<GameObject> listBag = new List<GameObject>();
    /// <summary>
    /// Direction of the TurnAim height animation: 1 grows it and then opens GamePanel, -1 shrinks
    /// it back, 0 means idle.
    /// </summary>
    int waitTurnDir = 0;

    GameObject goStory;
    Image imgStory1;
    Image imgStory2;
    Text textStory2;
    /// <summary>
    /// Story page being shown, or -1 when no story is running.
    /// </summary>
    int storyStep = -1;
    /// <summary>
    /// Fade value for the current story page; -1 means the fade has finished and the panel is
    /// waiting for a click.
    /// </summary>
    float storyAlpha = 1;

    Text txtGuide1;
    Text txtGuide2;
    GameObject goGuide;
    GameObject goGuideTalk1;
    GameObject goGuideTalk2;
    Transform transHand;

    public override string PrefabPath {
		get {
            return "UI/Panel/Main/MainPanel";
        }
    }

    public override SceneGroup Group {
        get { return SceneGroup.MAIN; }
    }

    protected override void OnUIResLoaded () {
       
        // Width stays 750 and height is at least 1334; a 1624-tall screen gives 1624, while a
        // 1200-tall one still gives 1334.
        rootTransform.sizeDelta = new Vector2 (750, Mathf.Max (1334, UIManager.Instance.fullScreenSize.y));

        rootTransform.Find ("DownPlane/BtnGroup/BtnBullet").GetComponent<Button> ().onClick.AddListener (BtnBulletClick);
        rootTransform.Find ("DownPlane/BtnGroup/BtnWall").GetComponent<Button> ().onClick.AddListener (BtnWallClick);
        rootTransform.Find ("DownPlane/BtnGroup/BtnBag").GetComponent<Button> ().onClick.AddListener (BtnBagClick);

        rootTransform.Find ("DownPlane/BtnGroup2/BtnBuy").GetComponent<Button> ().onClick.AddListener (BtnBuyClick);
        rootTransform.Find ("DownPlane/BtnGroup2/BtnSetting").GetComponent<Button> ().onClick.AddListener (BtnSettingClick);

        Transform transReset = rootTransform.Find ("DownPlane/BtnGroup2/BtnReset");
        transReset.GetComponent<Button> ().onClick.AddListener (BtnResetClick);
        // The reset button is hidden as soon as it is wired, so BtnResetClick runs only if
        // something re-enables it.
        transReset.gameObject.SetActive (false);

        rootTransform.Find ("DownPlane/BtnGroup2/BtnNotice").GetComponent<Button> ().onClick.AddListener (BtnNoticeClick);
        rootTransform.Find ("BtnGame").GetComponent<Button> ().onClick.AddListener (BtnGameClick);
        rootTransform.Find ("HeadPlane/Money").GetComponent<Button> ().onClick.AddListener (BtnMoneyClick);

        txtMoney = rootTransform.Find ("HeadPlane/Money/moneyNum").GetComponent<Text> ();
        txtBtn = rootTransform.Find ("BtnGame/Text").GetComponent<Text> ();
        imgTurnAim = rootTransform.Find ("TurnAim").GetComponent<RectTransform> ();

        goGuide = rootTransform.Find ("Guide").gameObject;
        goGuideTalk1 = rootTransform.Find ("Guide/Talk").gameObject;
        goGuideTalk2 = rootTransform.Find ("Guide/Talk2").gameObject;
        txtGuide1 = rootTransform.Find ("Guide/Talk/Text").GetComponent<Text> ();
        txtGuide2 = rootTransform.Find ("Guide/Talk2/Text").GetComponent<Text> ();
        transHand = rootTransform.Find ("Hand");


        // Box1 to Box6 go into listBag in order, so index i-1 matches Box i in UpdateInfo.
        for (int i = 1; i <= 6; i++) {
            listBag.Add (rootTransform.Find ("DownPlane/Box" + i).gameObject);
        }
        goBulletRedPoint = rootTransform.Find ("DownPlane/BtnGroup/BtnBullet/newPoint").gameObject;

		SoundSystem.Instance.PlayBGMusic ("Bgm01");
		SoundSystem.Instance.PlaySpeech ("box_01");
        UpdateInfo ();

        // guideStep 0 is a first launch: it is advanced to 1 and saved before the story starts. A
        // later launch with guideStep 1 skips the story, and Tick moves straight on to guide step
        // 2.
        if (GameManager.Instance.guideStep == 0) {
            GoNextGuideStep ();
            storyStep = 0;
            goStory = rootTransform.Find ("Story").gameObject;
            goStory.SetActive (true);
            imgStory1 = goStory.transform.Find ("1").GetComponent<Image> ();
            imgStory2 = goStory.transform.Find ("2").GetComponent<Image> ();
            textStory2 = goStory.transform.Find ("2/Text").GetComponent<Text> ();
        }

    }

    /// <summary>
    /// Saves the new step to PlayerPrefs right away, so tutorial progress survives a restart.
    /// </summary>
    void GoNextGuideStep () {
        GameManager.Instance.guideStep++;
        PlayerPrefs.SetInt ("guideStep", GameManager.Instance.guideStep);
        PlayerPrefs.Save ();
    }

    void ShowGuideStep2 () {
        txtGuide1.text = "开始第一天的营业吧。";
        goGuide.SetActive (true);
        goGuideTalk1.SetActive (true);
        goGuideTalk2.SetActive (false);

        transHand.gameObject.SetActive (true);
    }

    /// <summary>
    /// Adds 10 to sgRemainStep and saves it before advancing the guide. It then points the hand at
    /// the bullet button, offset by (70, -100) in local space.
    /// </summary>
    public void ShowGuideStep3 () {
        GameManager.Instance.sgRemainStep += 10;
        GameManager.Instance.SaveData ();

        GoNextGuideStep ();
        txtGuide2.text = "第一天是不是有些吃力？升级一下你的装备吧！";
        goGuide.SetActive (true);
        goGuideTalk1.SetActive (false);
        goGuideTalk2.SetActive (true);

        transHand.gameObject.SetActive (true);
        transHand.position = rootTransform.Find ("DownPlane/BtnGroup/BtnBullet").position;
        transHand.localPosition += new Vector3 (70, -100, 0);

    }

    public override void Tick (float delta) {
        // Story flow: page 0 only waits about one second, since its fade changes no image. After
        // that, each click raises the step and restarts the fade at 1, which takes about one
        // second. Page 1 fades and hides imgStory1, and page 2 fades the second image and its
        // text, then closes the story.
        if (storyStep >= 0) {
            // Clicks count only when storyAlpha is exactly -1, so clicking during a fade does not
            // skip a page.
            if (this.storyAlpha == -1 && Input.GetMouseButtonDown (0)) {
                storyAlpha = 1;
                storyStep++;
            }
            if (this.storyAlpha > 0) {
                storyAlpha -= delta;
                if (storyStep == 1) {
                    imgStory1.color = new Color (1, 1, 1, storyAlpha);
                } else if (storyStep == 2) {
                    imgStory2.color = new Color (0, 0, 0, storyAlpha);
                    textStory2.color = new Color (1, 1, 1, storyAlpha);
                }
                if (storyAlpha <= 0) {
                    if (storyStep == 2) {
                        goStory.SetActive (false);
                        storyStep = -1;
                    } else if (storyStep == 1) {
                        imgStory1.gameObject.SetActive (false);
                    }
                    storyAlpha = -1;
                }
            }
        } else if (GameManager.Instance.guideStep == 1) {
            GoNextGuideStep ();
            ShowGuideStep2 ();
        }
        // Steps 2 and 4 are the two guide bubbles on screen; a click advances to 3 or 5 and hides
        // the bubble and the hand.
        if (GameManager.Instance.guideStep == 2 || GameManager.Instance.guideStep == 4) {
            if (goGuide.activeSelf && Input.GetMouseButtonDown (0)) {
                GoNextGuideStep ();
                goGuide.SetActive (false);
                transHand.gameObject.SetActive (false);
            }
        }

        if (this.waitTurnDir != 0) {
            // The height moves 2000 units per second, so going from 55.2 to 1500 takes about 0.72
            // seconds.
            float height = imgTurnAim.sizeDelta.y + delta * 2000 * this.waitTurnDir;
            // The height is clamped to its end value before it is written, so the bar never
            // overshoots.
            if (this.waitTurnDir == 1 && height >= 1500) {
                this.waitTurnDir = 0;
                height = 1500;
                UIManager.Instance.FindOrOpenScene<GamePanel>();
				SoundSystem.Instance.PlayUI("button_01");
            } else if (this.waitTurnDir == -1 && height <= 55.2f) {
                this.waitTurnDir = 0;
                height = 55.2f;
            }
            imgTurnAim.sizeDelta = new Vector2 (750, height);
        }

    }

    /// <summary>
    /// Starts shrinking the bar back to 55.2, but only if no animation is already running.
    /// </summary>
    public void StartOpen () {
        if (this.waitTurnDir != 0) {
            return;
        }
        this.waitTurnDir = -1;
    }

    public void UpdateInfo () {
        txtMoney.text = GameManager.Instance.goldNum.ToString ();
        txtBtn.text = "第" + GameManager.Instance.currLevel + "天营业";
        for (int i = 1; i <= 6; i++) {
            // Box i is shown when at least i bullets are unlocked; with 3 unlocked, Box1 to Box3
            // show and Box4 to Box6 are hidden.
            listBag [i - 1].SetActive (GameManager.Instance.listUnlockBullet.Count >= i);

        }
        goBulletRedPoint.SetActive (GameManager.Instance.HasCanUnlockBullet ());
    }

    private void BtnBulletClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        UIManager.Instance.FindOrOpenScene<BulletPanel> ();
		SoundSystem.Instance.PlayUI("button_01");
    }

    private void BtnWallClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        UIManager.Instance.FindOrOpenScene<LifePanel> ();
		SoundSystem.Instance.PlayUI("button_01");
    }

    private void BtnBagClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        SysInfoPanel.OpenWith ("技能系统！！暂未开放", 1.0f);
		SoundSystem.Instance.PlayUI("button_01");
    }

    private void BtnBuyClick () {
        SysInfoPanel.OpenWith ("不能开充值，我也很惆怅啊 --！", 1.0f);
    }

    private void BtnSettingClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        SysInfoPanel.OpenWith ("系统设置！！暂未开放", 1.0f);
		SoundSystem.Instance.PlayUI("button_01");
    }

    /// <summary>
    /// Puts the saved game back to its defaults, with level 1, no gold, 10 wall HP and guideStep 0
    /// so the tutorial runs again. Bullet 1 is left as the only unlocked bullet, then the data is
    /// saved and the display refreshed.
    /// </summary>
    private void BtnResetClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        GameManager.Instance.currLevel = 1;
        GameManager.Instance.goldNum = 0;
        GameManager.Instance.wallTotalHP = 10;
        GameManager.Instance.sgRemainStep = 10000;
        GameManager.Instance.guideStep = 0;
        GameManager.Instance.ClearSavedChessboard ();
        GameManager.Instance.listUnlockBullet.Clear ();
        GameManager.Instance.listUnlockBullet.Add (1);
        GameManager.Instance.dictBulletPower.Clear ();
        GameManager.Instance.dictChessboard.Clear ();
        GameManager.Instance.SaveData ();

        UpdateInfo ();

        SysInfoPanel.OpenWith ("所有数据都被清除。", 1.0f);
    }

    private void BtnNoticeClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        UIManager.Instance.FindOrOpenScene<NoticePanel> ();
		SoundSystem.Instance.PlayUI("button_01");
    }

    /// <summary>
    /// This only starts the bar animation; Tick opens GamePanel once the height reaches 1500.
    /// </summary>
    private void BtnGameClick () {
        if (this.waitTurnDir != 0) {
            return;
        }
        this.waitTurnDir = 1;
      
    }

    private void BtnMoneyClick () {
        // The reward is paid only if ShowInterstitialAds reports the ad was shown; otherwise a
        // retry message appears and no gold is added.
        ConfirmPanel.OpenWith ("去观看一次广告，换取" + GameMath.WatchAdAddGoldNum + "爱心", (b) => {
            if (b) {
                if (!AdMobUtil.ShowInterstitialAds ()) {
                    SysInfoPanel.OpenWith ("广告未加载成功。。。请稍后再试", 2.0f);
                } else {
                    GameManager.Instance.goldNum += GameMath.WatchAdAddGoldNum;
                    GameManager.Instance.SaveData ();
                    this.UpdateInfo ();
                }
            }
        });

    }

    protected override void OnClose () {
		base.OnClose ();
	}
}
