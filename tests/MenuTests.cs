/*
 * Drives the menu panels with TestGame.Run, whose steps are actions and text commands (click,
 * down, move, up, tap, wait, show), then checks saved values and the text dumps that the show
 * commands write. A dump line gives a path (#n marks a repeated name), an @x,y position, the shown
 * text in quotes and any image. The output is cut at "music:", and each test reads the pieces in
 * order, one per show.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class MenuTests
{
    [Fact]
    public void BulletsShowStatesOpenInfoAndUnlock()
    {
        // Day 3 with 150 hearts: the second bullet can be bought, while the fourth shows the day
        // it unlocks.
        TestGame.NewSave();
        string[] shows = TestGame.Run(
            Do(() => { Game.currLevel = 3; Game.goldNum = 150; UIManager.Instance.FindScene<MainPanel>().UpdateInfo(); }),
            "show", "click BtnBullet", "show",
            "click member(Clone)#2/Head",
            Do(() => Assert.Equal("加速：每次命中后飞得更快", TextOf<BulletInfo>("Group/TxtSkill"))),
            "click BulletInfo(Clone)/Group/BtnClose",
            "click member(Clone)#3/Btn2", "click member(Clone)#2/Btn2", "show").Split("music:");
        // Before the menu opens, the bullet button carries the newPoint badge and the second box
        // is not yet shown.
        Assert.Contains("BtnBullet/newPoint", shows[0]);
        Assert.DoesNotContain("Box2", shows[0]);
        Assert.Contains("\"总战斗力：16\"", shows[1]);
        Assert.Contains("\"训练点：10\"", shows[1]);
        Assert.Contains("member(Clone)/Btn1 ", shows[1]);
        Assert.Contains("member(Clone)#2/Btn2 ", shows[1]);
        Assert.Contains("member(Clone)#4/Btn3/Text @645,729 \"第5天解锁\"", shows[1]);
        // The third bullet needs 300 of the 150 hearts, so that buy is refused; the second then
        // unlocks for 100, leaving 50, switching its row to Btn1 and doubling total power from 16
        // to 32.
        Assert.Contains("\"爱心不足，需要:300\"", shows[2]);
        Assert.Contains("NewBullet(Clone)/TxtName @375,507 \"小黄\"", shows[2]);
        Assert.Contains("member(Clone)#2/Btn1 ", shows[2]);
        Assert.Contains("\"总战斗力：32\"", shows[2]);
        Assert.Contains("moneyNum @655,1284 \"50\"", shows[2]);
        Assert.Contains("DownPlane/Box2", shows[2]);
        Assert.DoesNotContain("newPoint", shows[2]);
        // The unlocked list is saved as comma-separated ids.
        Assert.Equal("1,2", PlayerPrefs.GetString("listUnlockBullet"));
    }

    [Fact]
    public void TrainingSwapsMergesDeletesAndBuysPoints()
    {
        TestGame.NewSave();
        // Row-major cell types; swapping the third and fourth cells makes the top row 0,0,0,1, so
        // three type-0 cells line up.
        int[] types = { 0, 0, 1, 0, 1, 2, 1, 1, 2, 0, 0, 2, 1, 0, 1, 0 };
        Chessboard board = null;
        ChessboardCell deleted = null;
        string output = TestGame.Run(
            Do(() =>
            {
                board = Game.GetChessboard(1);
                foreach (ChessboardCell cell in board.arrCell)
                {
                    cell.type = types[cell.row * 4 + cell.col];
                    cell.level = 1;
                }
                Game.sgRemainStep = 2;
                Game.goldNum = 500;
            }),
            "click BtnBullet", "click member(Clone)/Btn1", "wait 0.2",
            "down Group/Image3", "move Group/Image4", "up Group/Image4", "wait 0.1",
            Do(() =>
            {
                // Just after the drop, the first cell's image is partly transparent, while the
                // fifth, outside the line, stays opaque.
                Assert.True(Find<SubGamePanel>("Group/Image1").GetComponent<Image>().color.a < 1);
                Assert.Equal(1f, Find<SubGamePanel>("Group/Image5").GetComponent<Image>().color.a);
            }),
            "wait 15",
            Do(() =>
            {
                // The swap spent one of the two steps, the line raised cell 0 to level 2, and the
                // board was saved under dictChessboard1.
                Assert.Equal(1, Game.sgRemainStep);
                Assert.Equal(2, board.arrCell[0].level);
                Assert.True(Game.GetBulletPower(1) >= 17);
                Assert.Equal(Game.GetBulletPower(1).ToString(), TextOf<SubGamePanel>("Power/Text"));
                Assert.Equal(board.GetStringData(), PlayerPrefs.GetString("dictChessboard1"));
                // Dragging the last cell onto Damage removes it: the same cell object comes back
                // at row 0, level 1, and the last step is spent.
                deleted = board.arrCell[15];
                deleted.level = 4;
            }),
            "down Group/Image16", "move Damage", "up Damage", "wait 0.1",
            Do(() => Assert.Equal((0, 1, 0), (deleted.row, deleted.level, Game.sgRemainStep))),
            "wait 15", "down Group/Image1", "up Group/Image1", "show",
            "click Step", "click BtnYes", "click Step", "click BtnYes",
            Do(() => Assert.Equal((10, 100), (Game.sgRemainStep, Game.goldNum))),
            "show", "click SubGamePanel(Clone)/BtnClose", "show");
        string[] shows = output.Split("music:");
        // With no steps left, pressing a cell shows this notice; 10 steps cost 400 hearts, so the
        // first buy leaves 100 and the second is refused.
        Assert.Contains("\"剩余训练步数不足，购买或通关将获得新步数\"", shows[0]);
        Assert.Contains("Step/Text @375,214 \"10\"", shows[1]);
        Assert.Contains("\"爱心不足，需要400\"", shows[1]);
        Assert.Contains("\"训练点：10\"", shows[2]);
        Assert.Contains("\"总战斗力：" + Game.GetBulletPower(1) + "\"", shows[2]);
        Assert.Equal(10, PlayerPrefs.GetInt("sgRemainStep"));
    }

    [Fact]
    public void WallRaisesHPForHearts()
    {
        TestGame.NewSave();
        string[] shows = TestGame.Run(
            Do(() => Game.goldNum = 300),
            "click BtnWall", "show", "click BtnUp", "show", "click BtnUp", "show").Split("music:");
        // The wall goes from HP 10 to 11 for 200 hearts; the next level costs 400, more than the
        // 100 left, so it is refused and nothing changes.
        Assert.Contains("TxtLevel1 @255,767 \"10\"", shows[0]);
        Assert.Contains("TxtLevel2 @495,767 \"11\"", shows[0]);
        Assert.Contains("\"花费：200\"", shows[0]);
        Assert.Contains("TxtLevel1 @255,767 \"11\"", shows[1]);
        Assert.Contains("\"花费：400\"", shows[1]);
        Assert.Contains("moneyNum @655,1284 \"100\"", shows[1]);
        Assert.Contains("\"爱心不足，需要：400\"", shows[2]);
        Assert.Equal((11, 100), (Game.wallTotalHP, Game.goldNum));
    }

    [Fact]
    public void AdGivesHeartsOrAsksToRetry()
    {
        TestGame.NewSave();
        var answers = new System.Collections.Generic.List<bool>();
        string[] shows = TestGame.Run(
            Do(() => Assert.True(AdMobUtil.ShowRewardAds())),
            "click HeadPlane/Money", "show", "click BtnNo",
            Do(() => GoogleMobileAds.Api.MobileAds.FailLoads = true),
            "click HeadPlane/Money", "click BtnYes",
            Do(() => Assert.Equal(200, PlayerPrefs.GetInt("goldNum"))),
            "show", "click HeadPlane/Money", "click BtnYes", "show",
            Do(() => ConfirmPanel.OpenWith("一", b => ConfirmPanel.OpenWith("二", answers.Add))),
            "click BtnYes", "click BtnNo").Split("music:");
        // Yes on the first dialog opens a second from inside its callback, and only the second's
        // No reaches the list, so a ConfirmPanel can reopen from its own callback.
        Assert.Equal(new[] { false }, answers);
        // Declining costs nothing; the ad accepted just after FailLoads is set still pays 200
        // hearts, saved at once, while the next request shows the load-failure notice and pays
        // nothing.
        Assert.Contains("\"去观看一次广告，换取200爱心\"", shows[0]);
        Assert.Contains("moneyNum @655,1284 \"200\"", shows[1]);
        Assert.DoesNotContain("SysInfoPanel", shows[1]);
        Assert.Contains("\"广告未加载成功。。。请稍后再试\"", shows[2]);
        Assert.Equal(200, Game.goldNum);
    }

    [Fact]
    public void NoticeAndClosedButtonsShowMessages()
    {
        TestGame.NewSave();
        string[] shows = TestGame.Run(
            "click BtnNotice", "show", "click CloseBtn",
            "click BtnBag", "show", "wait 0.9", "show", "wait 0.2", "show",
            "click BtnSetting", "show", "wait 1", "click BtnBuy", "show", "wait 1", "show").Split("music:");
        // The bag message still shows at 0.9 seconds and is gone by 1.1, and the other
        // closed-feature messages clear within a second.
        Assert.Contains("Text (1) @375,667 \"欢迎来到《奇迹快递》。\\n版本将持续更新，将会有更多的小游戏融入到这个世界里来。\"", shows[0]);
        Assert.Contains("\"技能系统！！暂未开放\"", shows[1]);
        Assert.Contains("\"技能系统！！暂未开放\"", shows[2]);
        Assert.DoesNotContain("SysInfoPanel", shows[3]);
        Assert.DoesNotContain("NoticePanel", shows[3]);
        Assert.Contains("\"系统设置！！暂未开放\"", shows[4]);
        Assert.Contains("\"不能开充值，我也很惆怅啊 --！\"", shows[5]);
        Assert.DoesNotContain("SysInfoPanel", shows[6]);
    }

    [Fact]
    public void GuideStep3GrantsPointsAfterFirstDay()
    {
        TestGame.NewSave();
        // Three guide taps and one day played give 20 training steps and guide step 4, whose talk
        // and hand point at the bullet button; one more tap ends the guide at step 5.
        string[] shows = TestGame.Run(
            "wait 1.1", "tap", "wait 1.1", "tap", "wait 1.1", "tap",
            "click BtnGame", "wait 1.5", "click BtnBack", "click Btn2", "wait 1.5",
            Do(() => Assert.Equal((20, 4), (PlayerPrefs.GetInt("sgRemainStep"), PlayerPrefs.GetInt("guideStep")))),
            "show", "tap", "show").Split("music:");
        Assert.Contains("Guide/Talk2/Text @375,387 \"第一天是不是有些吃力？升级一下你的装备吧！\"", shows[0]);
        Assert.Contains("BtnBullet @175,120", shows[0]);
        Assert.Contains("MainPanel(Clone)/Hand @245,20", shows[0]);
        Assert.DoesNotContain("Guide", shows[1]);
        Assert.DoesNotContain("Hand", shows[1]);
        Assert.Equal((20, 5), (Game.sgRemainStep, Game.guideStep));
    }

    [Fact]
    public void StartPanelClosesAndItemFliesToCorner()
    {
        TestGame.NewSave();
        ItemFlyPanel fly = null;
        string[] shows = TestGame.Run(
            Do(() => UIManager.Instance.FindOrOpenScene<StartGamePanel>()),
            "show", "click BtnStartGame",
            Do(() =>
            {
                Assert.Null(UIManager.Instance.FindScene<StartGamePanel>());
                fly = UIManager.Instance.FindOrOpenScene<ItemFlyPanel>();
                fly.AddFly(1, 5, new Vector2(100, 200));
            }),
            "show", "wait 2",
            Do(() =>
            {
                Transform item = fly.rootTransform.Find("Item(Clone)");
                Assert.False(item.gameObject.activeSelf);
                // A flying item starts at its given point with the Box1 image, and two seconds
                // later rests hidden at 305,637.
                Assert.Equal(new Vector3(305, 637, 0), item.localPosition);
            })).Split("music:");
        Assert.Contains("StartGamePanel(Clone)/BtnStartGame", shows[0]);
        Assert.Contains("ItemFlyPanel(Clone)/Item(Clone) @100,200 image=Box1", shows[1]);
    }

    [Fact]
    public void ShopBuysAreDeclinedOrPaidWithoutReward()
    {
        TestGame.NewSave();
        TestGame.Run(
            Do(() => UIManager.Instance.FindOrOpenScene<ShopPanel>()),
            "click buy1",
            Do(() =>
            {
                Assert.Equal("支付失败", TextOf<SysInfoPanel>("TxtDesc"));
                UnityEngine.Purchasing.UnityPurchasing.StandInPays = true;
            }),
            "click buy2",
            Do(() => Assert.Equal("支付成功", TextOf<SysInfoPanel>("TxtDesc"))));
        Assert.Equal(0, Game.goldNum);
    }
}
