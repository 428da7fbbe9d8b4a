/*
 * Main-group login screen with one start button, which closes the panel. OnClose overrides the
 * base with an empty body, so base.OnClose is not called here.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.Events;
using Config;

public class StartGamePanel : UIScene
{
	public StartGamePanel () {}

	public override string PrefabPath {
		get {
			return "UI/Panel/Login/StartGamePanel";
		}
	}

	public override SceneGroup Group {
		get {
			return SceneGroup.MAIN;
		}
	}

	protected override void OnUIResLoaded ()
    {
        Button btnStartGame = this.rootTransform.Find("BtnStartGame").GetComponent<Button>();
        btnStartGame.onClick.AddListener(BtnStartGameClick);    
    }

    void BtnStartGameClick()
    {
        Singleton<UIManager>.Instance.CloseScene(this);
    }

    protected override void OnClose()
    {

    }
}
