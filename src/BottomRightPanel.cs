/*
 * Declares the bottom-right overlay panel in the main scene group; it loads from its prefab path
 * and does nothing on load or tick.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.EventSystems;

/// <summary>
/// 全屏右下角面板
/// </summary>
public class BottomRightPanel: UIScene
{
    public override string PrefabPath { get { return "UI/Panel/Common/BottomRightPanel"; } }
    public override SceneGroup Group { get { return SceneGroup.MAIN; } }

    protected override void OnUIResLoaded()
    {
    }


    public override void Tick(float delta)
    {
    }
}
