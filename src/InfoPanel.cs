/*
 * A main-group panel that looks up its four text labels once the prefab has loaded; the labels are
 * not filled in here, and Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.EventSystems;

/// <summary>
/// 通用：信息展示面板
/// </summary>
public class InfoPanel : UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Common/InfoPanel"; } }
    public override SceneGroup Group { get { return SceneGroup.MAIN; } }

    Text txtInfo1;
    Text txtInfo2;
    Text txtInfo3;
    Text txtInfo4;

    protected override void OnUIResLoaded()
    {
        txtInfo1 = rootTransform.Find("TxtInfo1").GetComponent<Text>();
        txtInfo2 = rootTransform.Find("TxtInfo2").GetComponent<Text>();
        txtInfo3 = rootTransform.Find("TxtInfo3").GetComponent<Text>();
        txtInfo4 = rootTransform.Find("TxtInfo4").GetComponent<Text>();
    }

    void Update()
    {
    }
}
