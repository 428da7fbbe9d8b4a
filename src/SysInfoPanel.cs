/*
 * A floating-group message panel. OpenWith sets the text and an optional timer. When the timer is
 * positive, Update counts it down with Time.deltaTime and closes the panel at zero; the default of
 * -1 keeps the panel open until it is closed elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.EventSystems;

/// <summary>
/// 通用：系统信息面板
/// </summary>
public class SysInfoPanel: UIScene
{
    string desc;
    float autoCloseTime;

    public static void OpenWith(string _desc, float _autoCloseTime = -1)
    {
        var panel = UIManager.Instance.FindOrOpenScene<SysInfoPanel>();
        panel.SetData(_desc, _autoCloseTime);
    }

    public override string PrefabPath { get { return "UI/Panel/Common/SysInfoPanel"; } }
    public override SceneGroup Group { get { return SceneGroup.FLOAT; } }
    
    protected override void OnUIResLoaded()
    {
        rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
    }

    void SetData(string _desc, float _autoCloseTime)
    {
        desc = _desc;
        autoCloseTime = _autoCloseTime;
        // Before load, only the field is set, and OnUIResLoaded copies desc into TxtDesc.
        if (HasLoaded)
        {
            rootTransform.Find("TxtDesc").GetComponent<Text>().text = desc;
        }
    }

    void Update()
    {
        if (autoCloseTime > 0) {
            autoCloseTime -= Time.deltaTime;
            if (autoCloseTime <= 0) {
                UIManager.Instance.CloseScene(this);
            }
        }

    }

    protected override void OnClose()
    {
        // The timer is cleared so that a reopened panel does not close itself on an old countdown.
        autoCloseTime = -1;
    }

}
