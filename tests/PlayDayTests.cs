/*
 * Plays whole days through the game panel to check how a day ends in a win, a loss or with boxes
 * reaching the wall, then checks the bounce and wall-damage rules and the pause menu. PlayDay
 * builds a single step list for TestGame.Run, so each setup runs after the day opens and before
 * the first shot. Its result checks run inside a wait, at the moment the result panel first
 * appears.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

public class PlayDayTests
{
    static T Scene<T>() where T : UIScene => UIManager.Instance.FindScene<T>();

    // Opens the day, pokes it, then plays the rounds: each waits (frame by frame) for the aim or the results,
    // then aims above the firer and releases; once more it waits for the results, which a press closes.
    // onResult runs once, when the results first show.
    static void PlayDay(int rounds, Action setup, Action onResult)
    {
        bool seen = false;
        Action wait = () =>
        {
            // Stops after 600 frames, or sooner if the game panel closes, waits for an aim line,
            // or the results open.
            for (int frame = 0; frame < 600 && GamePanel.Panel != null && GamePanel.Panel.currState != GamePanel.State.WaitLine && Scene<ResultPanel>() == null; frame++)
            {
                Host.RunFrame();
            }
            if (!seen && Scene<ResultPanel>() != null)
            {
                seen = true;
                onResult();
            }
        };
        var steps = new List<object> { "click BtnGame", "wait 1", setup };
        for (int round = 0; round < rounds; round++)
        {
            steps.AddRange(new object[] { wait, "down 375 700", "move 300 900", "up 300 900" });
        }
        // The tap closes the results, and the final check expects the main button to name the
        // current day.
        steps.AddRange(new object[] { wait, "tap", "wait 1" });
        steps.Add(Do(() =>
        {
            Assert.True(seen);
            Assert.Null(Scene<ResultPanel>());
            Assert.Null(Scene<GamePanel>());
            Assert.Equal("第" + Game.currLevel + "天营业", TextOf<MainPanel>("BtnGame/Text"));
        }));
        TestGame.Run(steps.ToArray());
    }

    [Fact]
    public void WinningADayAdvancesSavesAndCountsUp()
    {
        TestGame.NewSave();
        int points = 0;
        PlayDay(40, () =>
        {
            points = Game.sgRemainStep;
            // The first bullet gets power 10000 to win the day; points keeps the steps held before
            // play, so the +10 reward can be checked.
            Game.SetBulletPower(1, 10000);
        }, () =>
        {
            Assert.Equal((2, points + 10), (Game.currLevel, Game.sgRemainStep));
            Assert.Equal((2, points + 10), (PlayerPrefs.GetInt("currLevel"), PlayerPrefs.GetInt("sgRemainStep")));
            // The score is the share of boxes not missed, truncated to a whole percent: 19 of 20
            // gives 95%.
            Assert.Equal((int)((float)(Game.totalBoxNum - Game.missBoxNum) / Game.totalBoxNum * 100) + "%", TextOf<ResultPanel>("Group/TxtScore"));
            Assert.True(Find<ResultPanel>("Group/Win").gameObject.activeSelf);
            for (int frame = 0; frame < 60; frame++)
            {
                Host.RunFrame();
            }
            int hp = Game.currLevelWallHP;
            Assert.Equal(Game.currLevelGetGoldNum.ToString(), TextOf<ResultPanel>("TxtMoney"));
            // After 60 frames the money text shows the day's gold; star 1 always shows, star 2
            // needs wall HP of 7 or more and star 3 a full 10.
            Assert.Equal(new[] { true, hp >= 7, hp == 10 }, Array.ConvertAll(new[] { 1, 2, 3 }, i => Find<ResultPanel>("Group/Star" + i + "/Star").gameObject.activeSelf));
        });
    }

    [Fact]
    public void WallAtZeroLosesWithoutAdvancing()
    {
        TestGame.NewSave();
        PlayDay(7, () =>
        {
            Game.listUnlockBullet.Clear();
            // With no bullets and the wall at 1 HP, the day is lost: the level stays 1 and
            // training steps keep the new save's 10, though the step count reached 8.
            Game.currLevelWallHP = 1;
        }, () =>
        {
            Assert.Equal("失败", TextOf<ResultPanel>("Group/TxtScore"));
            Assert.True(Find<ResultPanel>("Group/Lost").gameObject.activeSelf);
            Assert.Equal((8, 1, 10), (Game.currStep, Game.currLevel, Game.sgRemainStep));
            Assert.Equal(1, PlayerPrefs.GetInt("currLevel", 1));
        });
    }

    [Fact]
    public void LastBoxesHittingTheWallStillEndTheDay()
    {
        TestGame.NewSave();
        // No bullets and no more steps: the first boxes walk down to the wall.
        PlayDay(8, () =>
        {
            Game.listUnlockBullet.Clear();
            // Boxes hit the wall, yet the day still ends and advances to level 2.
            Game.currStep = 20;
        }, () => Assert.Equal((2, 20), (Game.currLevel, Game.currStep)));
    }

    [Fact]
    public void BouncesAndWallDamageFollowTheRules()
    {
        TestGame.NewSave();
        TestGame.Run(() =>
        {
            GamePanel panel = UIManager.Instance.FindOrOpenScene<GamePanel>();
            var monster = new Monster(panel.rootTransform.Find("Monster") as RectTransform);
            // The second Init replaces the first; at slot 0, row 2 the monster sits at -4,-139.5
            // and its Slider child is 100 by 20.
            monster.Init(4, 1);
            monster.Init(1, 1);
            monster.SetPos(0, 2);
            Assert.Equal((new Vector2(-4, -139.5f), new Vector2(100, 20)), (monster.pos, (monster.transform.Find("Slider") as RectTransform).sizeDelta));
            var bullet = new Bullet(panel.rootTransform.Find("Bullet") as RectTransform);
            Action<float, float, Vector2, Vector2> bounce = (x, y, dir, expected) =>
            {
                bullet.SetPosAndDir(monster.pos + new Vector2(x, y), dir);
                GameMath.ResetBulletDirByMonster(bullet, monster);
                Assert.Equal(expected.x, bullet.dir.x, 3);
                Assert.Equal(expected.y, bullet.dir.y, 3);
            };
            // A hit from the left turns x negative, one from below turns y negative and a corner
            // hit turns both; the outputs are not plain mirror images of the input, so these exact
            // values pin the rule.
            bounce(-70, 10, new Vector2(0.6f, 0.8f), new Vector2(-0.76f, 0.64f));
            bounce(10, -70, new Vector2(0.6f, 0.8f), new Vector2(0.42f, -0.98f));
            bounce(-50, -50, new Vector2(0.6f, 0.8f), new Vector2(-0.8f, -0.6f));
            bounce(-70, 0, new Vector2(0.8f, 0.02f), new Vector2(-0.804f, -0.08f));
            bullet.SetPosAndDir(monster.pos + new Vector2(0, -70), new Vector2(1, 0));
            // A bullet below the monster moving sideways still counts as moving toward it; one
            // heading down and away does not.
            Assert.True(GameMath.IsBulletMoveToMonster(bullet, monster));
            bullet.dir = new Vector2(0.1f, -1);
            Assert.False(GameMath.IsBulletMoveToMonster(bullet, monster));

            // Zero damage changes nothing and counts no miss; each real hit counts one missed box,
            // shows -N, and HP stops at 0.
            Game.HurtWall(0);
            Assert.Equal((10, 0), (Game.currLevelWallHP, Game.missBoxNum));
            Game.HurtWall(3);
            Assert.Equal((7, 1, "-3"), (Game.currLevelWallHP, Game.missBoxNum, TextOf<GamePanel>("TextHurt")));
            Game.HurtWall(20);
            Assert.Equal((0, 2), (Game.currLevelWallHP, Game.missBoxNum));
        });
    }

    [Fact]
    public void PauseMenuMutesResumesRestartsAndQuits()
    {
        TestGame.NewSave();
        TestGame.Run(
            "click BtnGame", "wait 2", "down 375 700", "up 375 700", "wait 0.2", "click BtnBack", "wait 3",
            Do(() =>
            {
                // Pressing back mid-shot pauses with the state still Fire on step 1.
                Assert.True(GamePanel.Panel.pause && Scene<LevelPausePanel>() != null);
                Assert.Equal((GamePanel.State.Fire, 1), (GamePanel.Panel.currState, Game.currStep));
            }),
            "click Btn3",
            Do(() => Assert.Equal((true, false), (SoundSystem.Instance.isMuted, GamePanel.Panel.pause))),
            "click BtnBack",
            Do(() => Assert.Equal("开启声音", TextOf<LevelPausePanel>("Group/Btn/Btn3/Text"))),
            "click Btn3",
            Do(() => Assert.False(SoundSystem.Instance.isMuted)),
            "click BtnBack", "click Btn4", "wait 40",
            Do(() =>
            {
                // Btn3 toggled mute and closed the menu, relabelled to turn sound back on; Btn4
                // resumed, and 40 seconds on, step 2 waits for an aim.
                Assert.Null(Scene<LevelPausePanel>());
                Assert.Equal((GamePanel.State.WaitLine, 2), (GamePanel.Panel.currState, Game.currStep));
                // Btn1 restarts from step 1 with the wall back at 10 despite this damage; after
                // more damage, Btn2 quits with no result panel.
                Game.HurtWall(10);
            }),
            "click BtnBack", "click Btn1",
            Do(() => Assert.Equal((1, 10, false), (Game.currStep, Game.currLevelWallHP, GamePanel.Panel.pause))),
            "wait 1.5",
            Do(() => Game.HurtWall(10)),
            "click BtnBack", "click Btn2", "wait 1.5",
            Do(() => Assert.Equal((null, null), (Scene<GamePanel>(), Scene<ResultPanel>()))));
    }
}
