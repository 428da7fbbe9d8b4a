/*
 * Main-group top panel that caches its TxtInfo text once the prefab loads. The distance fields
 * start at zero, and Update has an empty body.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TopPanel : UIScene {

	Text txtInfo;
	int currDistance = 0;
	int maxDistance  = 0;

	public TopPanel () {}

	public override string PrefabPath {
		get {
			return "UI/Panel/Common/TopPanel";
		}
	}

	public override SceneGroup Group {
		get {
			return SceneGroup.MAIN;
		}
	}

	protected override void OnUIResLoaded ()
    {
        txtInfo = rootTransform.Find("TxtInfo").GetComponent<Text>();
	}
	
    private void Update () {
    }
}
