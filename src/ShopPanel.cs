/*
 * Shop popup with two purchase buttons and a close button. Each purchase button checks that
 * Purchaser is initialized, shows a message that payment is in progress and asks Purchaser to buy
 * one consumable product. The panel does not wait for the purchase result.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

public class ShopPanel : UIScene {

    

    public override string PrefabPath {
		get {
            return "UI/Panel/Main/ShopPanel";
        }
    }

    public override SceneGroup Group {
        get { return SceneGroup.FIRST; }
    }

    protected override void OnUIResLoaded () {
       
        rootTransform.Find ("Group/buy1").GetComponent<Button> ().onClick.AddListener (BtnBuy1Click);
        rootTransform.Find ("Group/buy2").GetComponent<Button> ().onClick.AddListener (BtnBuy2Click);
        rootTransform.Find ("Group/BtnClose").GetComponent<Button> ().onClick.AddListener (BtnCloseClick);
    }

    private void BtnBuy1Click () {

        // If Purchaser is not initialized, the panel shows a network error message and no purchase
        // is started.
        if (!Purchaser.Instance.IsInitialized ()) {
            SysInfoPanel.OpenWith ("支付模块未初始化成功，请检查网络！", 2.0f);
            return;
        }
        SysInfoPanel.OpenWith ("支付中。。。", 2.0f);
        Purchaser.Instance.BuyConsumable (Purchaser.kProductIDConsumable1);
    }

    private void BtnBuy2Click () {

        if (!Purchaser.Instance.IsInitialized ()) {
            SysInfoPanel.OpenWith ("支付模块未初始化成功，请检查网络！", 2.0f);
            return;
        }
        SysInfoPanel.OpenWith ("支付中。。。", 2.0f);
        Purchaser.Instance.BuyConsumable (Purchaser.kProductIDConsumable2);
    }

    private void BtnCloseClick () {
        UIManager.Instance.CloseScene (this);
    }
}
