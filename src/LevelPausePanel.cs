/*
 * Pause menu shown over the game panel by its back button, with restart, quit, sound and continue
 * buttons. Each handler finds the live GamePanel through the UI manager and closes this menu.
 * Restart, sound and continue set the game running again; quit starts the game panel's closing
 * slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPausePanel : UI.UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Main/LevelPausePanel"; } }
    public override UI.SceneGroup Group { get { return UI.SceneGroup.SECOND; } }

    protected override void OnUIResLoaded()
    {
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

        var btnRestart = rootTransform.Find("Group/Btn/Btn1").GetComponent<Button>();
        btnRestart.onClick.AddListener(BtnRestartClick);

        var btnQuit = rootTransform.Find("Group/Btn/Btn2").GetComponent<Button>();
        btnQuit.onClick.AddListener(BtnQuitClick);

        var btnSound = rootTransform.Find("Group/Btn/Btn3").GetComponent<Button>();
        btnSound.onClick.AddListener(BtnSoundClick);

        var btnContinue = rootTransform.Find("Group/Btn/Btn4").GetComponent<Button>();
        btnContinue.onClick.AddListener(BtnContinueClick);


        // The label names the action a tap performs, based on the mute state when the menu opens.
        var txtSound = rootTransform.Find("Group/Btn/Btn3/Text").GetComponent<Text>();
        if (SoundSystem.Instance.isMuted)
        {
            txtSound.text = "开启声音";
        }
        else
        {
            txtSound.text = "关闭声音";
        }
    }

    /// <summary>
    /// Level data is reset before ResetPanel, so the panel reads the fresh wall HP and step.
    /// ResetPanel also clears pause.
    /// </summary>
    private void BtnRestartClick()
    {
        // 重置
        Singleton<GameManager>.Instance.ResetLevelData();
        GamePanel panel = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panel.ResetPanel();
        Singleton<UI.UIManager>.Instance.CloseScene(this);
    }

    /// <summary>
    /// The main panel is opened or found and refreshed first. StartClose then grows the game
    /// panel's overlay, and when that completes the game panel closes itself and calls
    /// MainPanel.StartOpen.
    /// </summary>
    private void BtnQuitClick()
    {
        //退出
        var panel = Singleton<UI.UIManager>.Instance.FindOrOpenScene<MainPanel>();
        panel.UpdateInfo();
        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panelGame.StartClose();

        Singleton<UI.UIManager>.Instance.CloseScene(this);

        SoundSystem.Instance.PlayUI("button_02");
    }

    private void BtnSoundClick()
    {
        // The sound toggle turns sound off when it is on and back on when muted; on unmute the
        // game music restarts.
        if (!SoundSystem.Instance.isMuted)
        {
            SoundSystem.Instance.SetSoundOn(false);
        }
        else
        {
            SoundSystem.Instance.SetSoundOn(true);
            SoundSystem.Instance.PlayBGMusic("Bgm02");
        }

        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panelGame.pause = false;

        Singleton<UI.UIManager>.Instance.CloseScene(this);
    }

    private void BtnContinueClick()
    {
        Singleton<UI.UIManager>.Instance.CloseScene(this);

        // The menu closes before the lookup, and the game resumes on the next GamePanel Tick.
        var panelGame = Singleton<UI.UIManager>.Instance.FindScene<GamePanel>();
        panelGame.pause = false;
    }

    protected override void OnClose()
    {       
        base.OnClose();
    }
}
