using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause menu shown over GamePanel; each button that closes it also clears GamePanel.pause, except
/// Quit, which closes the game panel instead.
/// </summary>
public class LevelPausePanel : UI.UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Main/LevelPausePanel"; } }
    public override UI.SceneGroup Group { get { return UI.SceneGroup.SECOND; } }

    protected override void OnUIResLoaded()
    {
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

        var btn1 = rootTransform.Find("Group/Btn/Btn1").GetComponent<Button>();
        btn1.onClick.AddListener(Btn1Click);

        var btn2 = rootTransform.Find("Group/Btn/Btn2").GetComponent<Button>();
        btn2.onClick.AddListener(Btn2Click);

        var btn3 = rootTransform.Find("Group/Btn/Btn3").GetComponent<Button>();
        btn3.onClick.AddListener(Btn3Click);

        var btn4 = rootTransform.Find("Group/Btn/Btn4").GetComponent<Button>();
        btn4.onClick.AddListener(Btn4Click);


        var txt3 = rootTransform.Find("Group/Btn/Btn3/Text").GetComponent<Text>();
        if (SoundSystem.Instance.isMuted)
        {
            txt3.text = "开启声音";
        }
        else
        {
            txt3.text = "关闭声音";
        }
    }

    private void Btn1Click()
    {
        // 重置
        Singleton<GameManager>.Instance.ResetLevelData();
        GamePanel panel = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panel.ResetPanel();
        Singleton<UI.UIManager>.Instance.CloseScene(this);
    }

    private void Btn2Click()
    {
        //退出
        var panel = Singleton<UI.UIManager>.Instance.FindOrOpenScene<MainPanel>();
        panel.UpdateInfo();
        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        // StartClose does nothing while a transition is running; the menu still closes.
        panelGame.StartClose();

        Singleton<UI.UIManager>.Instance.CloseScene(this);

        SoundSystem.Instance.PlayUI("button_02");
    }

    private void Btn3Click()
    {
        // The sound toggle passes false when sound is on and true when muted, so Mute's argument
        // works against its name. On unmute the game music restarts.
        if (!SoundSystem.Instance.isMuted)
        {
            SoundSystem.Instance.Mute(false);
        }
        else
        {
            SoundSystem.Instance.Mute(true);
            SoundSystem.Instance.PlayBGMusic("Bgm02");
        }

        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panelGame.pause = false;

        Singleton<UI.UIManager>.Instance.CloseScene(this);
    }

    private void Btn4Click()
    {
        Singleton<UI.UIManager>.Instance.CloseScene(this);

        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panelGame.pause = false;
    }

    protected override void OnClose()
    {       
        base.OnClose();
    }
}
