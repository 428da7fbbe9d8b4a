/*
 * Popup that shows the name and icon of one bullet taken from the bullet config, closed by the
 * Back0 button. OpenWith finds or opens the panel and then fills it, so SetData relies on the text
 * and image looked up in OnUIResLoaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class NewBullet : UIScene {

    Text txtName;
    Image imgHead;

    public override string PrefabPath {
		get {
            return "UI/Panel/Main/NewBullet";
        }
    }

    public override SceneGroup Group {
        get { return SceneGroup.SECOND; }
    }

    public static void OpenWith (int bulletId) {
        NewBullet ui = UIManager.Instance.FindOrOpenScene<NewBullet> ();
        ui.SetData (bulletId);
    }

    protected override void OnUIResLoaded () {

        rootTransform.sizeDelta = new Vector2 (750, Mathf.Max (1334, UIManager.Instance.fullScreenSize.y));
        txtName = rootTransform.Find ("TxtName").GetComponent<Text> ();
        imgHead = rootTransform.Find ("Group/ImgHead").GetComponent<Image> ();

        rootTransform.Find ("Back0").GetComponent<Button> ().onClick.AddListener (BtnCloseClick);
    }

    private void SetData (int bulletId) {
        Config.CfgBullet cfgBullet = Config.CfgBullet.Get (bulletId);
        txtName.text = cfgBullet.name;
        // The sprite is loaded by name from Resources under BulletBody; overrideSprite replaces
        // the image's own sprite.
        imgHead.overrideSprite = (Resources.Load ("BulletBody/" + cfgBullet.icon, typeof (Sprite)) as Sprite);
    }

    private void BtnCloseClick () {
        UIManager.Instance.CloseScene (this);
    }

    protected override void OnClose () {
		base.OnClose ();
	}
}
