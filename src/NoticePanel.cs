/*
 * Notice panel that sets a fixed welcome text when it loads and plays a button sound as its close
 * button shuts it.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using Config;

public class NoticePanel : UIScene {

    

    public override string PrefabPath {
		get {
            return "UI/Panel/Main/NoticePanel";
        }
    }

    public override SceneGroup Group {
        get { return SceneGroup.FIRST; }
    }

    protected override void OnUIResLoaded () {

        rootTransform.sizeDelta = new Vector2 (750, Mathf.Max (1334, UIManager.Instance.fullScreenSize.y));
        rootTransform.Find ("CloseBtn").GetComponent<Button> ().onClick.AddListener (BtnCloseClick);

        Text txtNotice = rootTransform.Find("Text (1)").GetComponent<Text>();
        txtNotice.text = "欢迎来到《奇迹快递》。\n版本将持续更新，将会有更多的小游戏融入到这个世界里来。";
 
    }

    private void BtnCloseClick () {
        UIManager.Instance.CloseScene (this);
		SoundSystem.Instance.PlayUI ("button_02");
    }

    protected override void OnClose () {
        base.OnClose ();
    }

}
