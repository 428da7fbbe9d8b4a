/*
 * Shop screen that raises the wall's total HP by one per purchase. It is paid in gold at a price
 * that doubles with each HP level, and on success it refreshes its own labels and the main panel's
 * info.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifePanel : UI.UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Main/LifePanel"; } }
    public override UI.SceneGroup Group { get { return UI.SceneGroup.FIRST; } }

    private Text txtLevel1;
    private Text txtLevel2;
    private Text txtCost;

    private int cost;

    protected override void OnUIResLoaded()
    {
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UI.UIManager>.Instance.fullScreenSize.y));

        var btnClose = rootTransform.Find("Group/BtnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(BtnCloseClick);

        var btnUp = rootTransform.Find("Group/BtnUp").GetComponent<Button>();
        btnUp.onClick.AddListener(BtnUpClick);

        txtLevel1 = rootTransform.Find("Group/TxtLevel1").GetComponent<Text>();
        txtLevel2 = rootTransform.Find("Group/TxtLevel2").GetComponent<Text>();
        txtCost = rootTransform.Find("Group/TxtCost").GetComponent<Text>();

        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // 需要200,400,800,1600，3200,6400,12800,25600
        cost = (int)Mathf.Pow(2, Singleton<GameManager>.Instance.wallTotalHP - 9) * 100;

        txtCost.text = "花费：" + cost;
        txtLevel1.text = Singleton<GameManager>.Instance.wallTotalHP.ToString();
        txtLevel2.text = (Singleton<GameManager>.Instance.wallTotalHP + 1).ToString();
    }

    private void BtnUpClick()
    {
        // Compares gold with the cost computed at the last refresh. When gold falls short it shows
        // a message and changes nothing.
        if (Singleton<GameManager>.Instance.goldNum < cost)
        {
            SysInfoPanel.OpenWith("爱心不足，需要：" + cost, 1);
            return;
        }

        Singleton<GameManager>.Instance.goldNum -= cost;
        Singleton<GameManager>.Instance.wallTotalHP += 1;
        // Recomputes the price and labels for the new HP, so the next tap pays the doubled cost.
        UpdateInfo();

        var panel = Singleton<UI.UIManager>.Instance.FindScene<MainPanel>();
        panel.UpdateInfo();
    }

    private void BtnCloseClick()
    {
        Singleton<UI.UIManager>.Instance.CloseScene(this);
        SoundSystem.Instance.PlayUI("button_02");
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
