/*
 * A yes/no dialog in the pop-up group. OpenWith finds or opens the panel and passes the text and
 * callback to SetData. The text is applied either right away or in OnUIResLoaded, whichever comes
 * after the prefab has loaded. Each button reports its answer to the stored callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// 通用：确认面板
/// </summary>
public class ConfirmPanel: UIScene
{
    string desc;
    Action<bool> callbackAction;

    /// <summary>
    /// Because FindOrOpenScene can return a panel that is already open, a second call replaces the
    /// pending callback, and the first caller gets no answer.
    /// </summary>
    public static void OpenWith(string _desc, Action<bool> _callbackAction)
    {
        var panel = UIManager.Instance.FindOrOpenScene<ConfirmPanel>();
        panel.SetData(_desc, _callbackAction);
    }

    public override string PrefabPath { get { return "UI/Panel/Common/ConfirmPanel"; } }
    public override SceneGroup Group { get { return SceneGroup.POP; } }
    
    protected override void OnUIResLoaded()
    {
        rootTransform.Find("BtnYes").GetComponent<Button>().onClick.AddListener(BtnYesClick);
        rootTransform.Find("BtnNo").GetComponent<Button>().onClick.AddListener(BtnNoClick);
        rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
    }

    void SetData(string _desc, Action<bool> _callbackAction = null)
    {
        callbackAction = _callbackAction;
        desc = _desc;
        // Before load, only the field is set; OnUIResLoaded later copies desc into TxtDesc.
        if (HasLoaded)
        {
            rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
        }
    }

    private void BtnYesClick()
    {
        // The panel closes before the callback runs, so the callback may open a new confirmation;
        // OnClose drops the field so it cannot fire twice.
        Action<bool> callback = callbackAction;
        UIManager.Instance.CloseScene(this);
        if (callback != null) {
            callback(true);
        }
    }

    private void BtnNoClick()
    {
        // Reports false through the same capture, close, invoke order as the yes button.
        Action<bool> callback = callbackAction;
        UIManager.Instance.CloseScene(this);
        if (callback != null) {
            callback(false);
        }
    }

    protected override void OnClose()
    {
        callbackAction = null;
    }
}
