/*
 * Secondary-group popup that shows one bullet's name, skill text, description and body image, read
 * from CfgBullet by id. OnUIResLoaded sizes the root and wires the close button. SetInfo looks up
 * its children under rootTransform on every call, so it relies on the prefab already being loaded;
 * BulletPanel opens this scene and then calls SetInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;
using UnityEngine.Events;
using Config;

//子弹弹窗
public class BulletInfo : UIScene
{
	public BulletInfo () {}

	public override string PrefabPath {
		get {
			return "UI/Panel/Main/BulletInfo";
		}
	}

	public override SceneGroup Group {
		get {
			return SceneGroup.SECOND;
		}
	}

	protected override void OnUIResLoaded ()
	{
        // Width is fixed at 750 and height is at least 1334, growing to the full screen height
        // when that is taller: a screen height of 1624 gives 1624, and 1280 gives 1334.
        rootTransform.sizeDelta = new Vector2(750, Mathf.Max(1334, Singleton<UIManager>.Instance.fullScreenSize.y));
        Button btnClose = this.rootTransform.Find("Group/BtnClose").GetComponent<Button>();
        btnClose.onClick.AddListener(BtnCloseClick);
    }

    public void SetInfo(int id)
    {
        CfgBullet cfg = CfgBullet.Get(id);
        Text name = rootTransform.Find("Group/TxtName").GetComponent<Text>();
        Text skill = rootTransform.Find("Group/TxtSkill").GetComponent<Text>();
        Text desc = rootTransform.Find("Group/TxtInfo").GetComponent<Text>();
        name.text = cfg.name;
        skill.text = cfg.skill_desc;
        desc.text = cfg.desc;
        Image icon = rootTransform.Find("Group/Gr").GetComponent<Image>();
        // Loads from the BulletBody resource folder; if no sprite is found, the cast yields null
        // and the Image falls back to its own base sprite.
        icon.overrideSprite = Resources.Load("BulletBody/" + cfg.icon, typeof(Sprite)) as Sprite;
    }

    void BtnCloseClick()
    {
        Singleton<UIManager>.Instance.CloseScene(this);
		SoundSystem.Instance.PlayUI("button_02");
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

}
