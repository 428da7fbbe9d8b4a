/*
 * Runs every UI panel type through UIManager's open, close and reopen cycle, requiring that
 * nothing is written to the error stream. It also checks that hit-testing orders the owning panels
 * by group rather than by opening order. Cycle only builds a list of steps (Actions and wait
 * commands), and TestGame.Run executes them later in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using UnityEngine;
using Xunit;

public class UITests
{
    // Opens the panel, fills it, lets it tick, closes it, then opens and closes a fresh one.
    static object[] Cycle<T>(Action<T> fill = null) where T : UIScene
    {
        // The lambdas capture first, so the check and reopen steps see the panel opened by the
        // first step.
        T first = null;
        Action<T> check = panel =>
        {
            Assert.True(panel.HasLoaded);
            // The root is the prefab's clone, named after the last path segment; for example, a
            // path ending in "/MainPanel" gives "MainPanel(Clone)".
            Assert.Equal(panel.PrefabPath.Split('/').Last() + "(Clone)", panel.rootTransform.name);
            Assert.Same(panel.transform, panel.rootTransform.parent);
            UIManager.Instance.CloseScene(panel);
            Assert.Null(UIManager.Instance.FindScene<T>());
        };
        return new object[]
        {
            (Action)(() =>
            {
                first = UIManager.Instance.FindOrOpenScene<T>();
                fill?.Invoke(first);
            }),
            "wait 0.1",
            (Action)(() => check(first)),
            "wait 0.1",
            (Action)(() =>
            {
                // Unity's overloaded == reports a destroyed object as null, while Assert.Null
                // would see the live reference, so == is used.
                Assert.True(first == null);
                T again = UIManager.Instance.FindOrOpenScene<T>();
                Assert.NotSame(first, again);
                fill?.Invoke(again);
            }),
            "wait 0.1",
            (Action)(() => check(UIManager.Instance.FindScene<T>())),
        };
    }

    [Fact]
    public void EveryPanelOpensClosesAndReopens()
    {
        TestGame.NewSave();
        var steps = new List<object>();
        steps.AddRange(Cycle<MainPanel>());
        steps.AddRange(Cycle<StartGamePanel>());
        steps.AddRange(Cycle<TopPanel>());
        steps.AddRange(Cycle<InfoPanel>());
        steps.AddRange(Cycle<BottomRightPanel>());
        steps.AddRange(Cycle<ItemFlyPanel>(panel => panel.AddFly(1, 5, new Vector2(375, 667))));
        // These fills ignore the panel argument and call the static OpenWith helpers instead. The
        // check then finds no panel after closing first, which requires OpenWith to have opened no
        // second instance.
        steps.AddRange(Cycle<ConfirmPanel>(panel => ConfirmPanel.OpenWith("确定？", null)));
        steps.AddRange(Cycle<SysInfoPanel>(panel => SysInfoPanel.OpenWith("提示")));
        steps.AddRange(Cycle<GamePanel>());
        steps.AddRange(Cycle<LevelPausePanel>());
        steps.AddRange(Cycle<ResultPanel>());
        steps.AddRange(Cycle<BulletPanel>());
        steps.AddRange(Cycle<BulletInfo>(panel => panel.SetInfo(1)));
        steps.AddRange(Cycle<NewBullet>(panel => NewBullet.OpenWith(1)));
        steps.AddRange(Cycle<SubGamePanel>(panel => panel.SetBulletId(1)));
        steps.AddRange(Cycle<LifePanel>());
        steps.AddRange(Cycle<NoticePanel>());
        steps.AddRange(Cycle<ShopPanel>());
        // Redirecting the error stream means any error written during the run fails the empty-log
        // assert. The finally block restores the stream even if a step throws.
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try
        {
            TestGame.Run(steps.ToArray());
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Equal("", log.ToString());
    }

    /// <summary>
    /// Walks up the parents to the nearest object carrying a UIScene. This relies on every hit
    /// target lying under some panel.
    /// </summary>
    static UIScene Owner(GameObject target)
    {
        Transform transform = target.transform;
        while (transform.GetComponent<UIScene>() == null)
        {
            transform = transform.parent;
        }
        return transform.GetComponent<UIScene>();
    }

    [Fact]
    public void HigherGroupIsHitFirst()
    {
        TestGame.NewSave();
        TestGame.Run(() =>
        {
            // Opened from the top group down, so opening order alone would put them the other way round.
            var expected = new UIScene[]
            {
                UIManager.Instance.FindOrOpenScene<ConfirmPanel>(),
                UIManager.Instance.FindOrOpenScene<LevelPausePanel>(),
                UIManager.Instance.FindOrOpenScene<GamePanel>(),
                UIManager.Instance.FindScene<MainPanel>(),
            };
            // Distinct keeps each panel at its first hit, so the sequence lists the panels from
            // the topmost hit downward.
            var hits = UIManager.Instance.GetOverUITargets(new Vector2(375, 667)).Select(hit => Owner(hit.gameObject)).Distinct();
            Assert.Equal(expected, hits);
        });
    }
}
