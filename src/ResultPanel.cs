/*
 * End-of-day result screen, graded by the wall HP left for the level. Loading sets the score,
 * grade text, win or lose art and result sound, and stops the background music. Tick then counts
 * up the gold, reveals the earned stars one at a time, and on any click returns to MainPanel and
 * tells GamePanel to close. OnClose restarts the menu music.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UI;
using Config;

public class ResultPanel : UIScene {

    /// <summary>
    /// Gold value shown so far while counting up to currLevelGetGoldNum.
    /// </summary>
    int goldNum = 0;
    Text txtMoney;
    private Text txtStep;

    int currShowStarIndex = 0;
    float showStarDelta = 0;

    List<GameObject> listStar = new List<GameObject>();

    public override string PrefabPath {
		get {
            return "UI/Panel/Main/ResultPanel";
        }
    }

    public override SceneGroup Group {
        get { return SceneGroup.SECOND; }
    }

    protected override void OnUIResLoaded () {
        rootTransform.sizeDelta = new Vector2 (750, Mathf.Max (1334, UIManager.Instance.fullScreenSize.y));
        Text txtScore = rootTransform.Find ("Group/TxtScore").GetComponent<Text> ();
        Text txtDesc = rootTransform.Find ("Group/TxtDesc").GetComponent<Text> ();

        txtMoney = rootTransform.Find ("TxtMoney").GetComponent<Text> ();
        txtStep = rootTransform.Find ("TxtStep").GetComponent<Text> ();

        GameManager mgr = GameManager.Instance;

        // Share of boxes not missed; with 20 boxes and 3 missed, the rate is 0.85 and shows as
        // "85%" after truncation.
        float rate = (float)(mgr.totalBoxNum - mgr.missBoxNum) / mgr.totalBoxNum;

        txtScore.text = mgr.currLevelWallHP == 0 ? "失败" : ((int)(rate * 100)) + "%";

        // Grade bands by wall HP: 10, 7 to 9, 1 to 6, and 0, which also shows the failure text.
        if (mgr.currLevelWallHP == 10) {
            txtDesc.text = "完美的一天";
        } else if (mgr.currLevelWallHP >= 7) {
            txtDesc.text = "快乐的一天";
        } else if (mgr.currLevelWallHP > 0) {
            txtDesc.text = "紧张的一天";
        } else {
            txtDesc.text = "悲惨的一天";
        }

        txtMoney.text = "0";
        txtStep.text =  (mgr.currLevelWallHP>0) ? 10.ToString() : "0";

        Transform lostSprite = rootTransform.Find ("Group/Lost");
        lostSprite.gameObject.SetActive (mgr.currLevelWallHP == 0);

        Transform winSprite = rootTransform.Find ("Group/Win");
        winSprite.gameObject.SetActive (!(mgr.currLevelWallHP == 0));

        for (int i = 1; i <= 3; i++) {
            Transform starTrans = rootTransform.Find ("Group/Star" + i + "/Star");
            listStar.Add (starTrans.gameObject);
            listStar[i-1].SetActive (false);
        }
			
		SoundSystem.Instance.Stop(UniSound.ChannelPlayType.BGMusic);

        if(mgr.currLevelWallHP == 0)
        {
			SoundSystem.Instance.PlayUI("result_03");
        }
        else
        {
			SoundSystem.Instance.PlayUI("result_02");
        }
          
        // The count starts at most 50 below the total, so it takes at most 50 frames; 120 gold
        // starts at 70, and 30 gold starts at 0.
        if (Singleton<GameManager>.Instance.currLevelGetGoldNum > 50) {
            goldNum = Singleton<GameManager>.Instance.currLevelGetGoldNum - 50;
        }

    }

    public override void Tick (float delta) {
        // Adds one per frame, not per second, so the speed depends on the frame rate.
        if (goldNum < Singleton<GameManager>.Instance.currLevelGetGoldNum) {
            goldNum ++;
            txtMoney.text = goldNum.ToString();
        }

        // A click on any frame leaves at once, even before the count-up or the stars have
        // finished.
        if (Input.GetMouseButtonDown (0)) {
            MainPanel mainPanel = UIManager.Instance.FindOrOpenScene<MainPanel> ();
            mainPanel.UpdateInfo ();
            GamePanel gamePanel = UIManager.Instance.FindScene<GamePanel> ();
            gamePanel.StartClose ();
            UIManager.Instance.CloseScene (this);
			SoundSystem.Instance.PlayUI("button_02");

        }

        // A star is checked every 0.4 seconds. Since showStarDelta starts at 0, the first check
        // runs on the first Tick. Star 1 needs wall HP above 0, star 2 needs 7 or more, and star 3
        // needs 10. Stars not earned are skipped, but their slot still uses up its 0.4 seconds.
        if (currShowStarIndex < 3) {
            showStarDelta -= delta;
            if (showStarDelta <= 0) {
                showStarDelta += 0.4f;
                if ((currShowStarIndex == 0 && GameManager.Instance.currLevelWallHP != 0) || (currShowStarIndex == 1 && GameManager.Instance.currLevelWallHP >= 7) || (currShowStarIndex == 2 && GameManager.Instance.currLevelWallHP == 10)) {
                    listStar [currShowStarIndex].SetActive (true);
					SoundSystem.Instance.PlaySpeech ("getstar_0"+(currShowStarIndex+1));
                }
                currShowStarIndex++;
            }
        }
    }

    protected override void OnClose () {
		base.OnClose ();
		SoundSystem.Instance.PlayBGMusic ("Bgm01");
	}
}
