/*
 * Checks that the Start scene loads the config tables over several frames, that each level's
 * monster table has a fixed shape, and how days past the last configured level map back to a
 * level.
 */
using System.Collections.Generic;
using Config;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void StartSceneLoadsTablesOverFrames()
    {
        TestGame.NewSave();
        TestGame.Run(() =>
        {
            // Clearing the table first means the final NotEmpty can pass only if the Start scene
            // loaded it again.
            CfgLevel.listAll.Clear();
            SceneManager.LoadScene("Start");
            Host.RunFrame();
            Host.RunFrame();
            // Two frames in, loading is still unfinished, so it is spread over frames; it then
            // gets at most ten more.
            Assert.False(ConfigManager.Instance.hasInit);
            for (int frame = 0; frame < 10 && !ConfigManager.Instance.hasInit; frame++)
            {
                Host.RunFrame();
            }
            Assert.True(ConfigManager.Instance.hasInit);
        }, "wait 0.1", () => Assert.Contains(Host.Roots, root => root.name == "MainScene"));
        Assert.NotEmpty(CfgLevel.listAll);
    }

    [Fact]
    public void LevelsNameKnownMonstersForTwentySteps()
    {
        TestGame.NewSave();
        TestGame.Run();
        for (int level = 1; level <= CfgLevel.listAll.Count; level++)
        {
            for (int step = 1; step <= 20; step++)
            {
                int[] row = CfgLevel.GetStepMonster(level, step);
                Assert.Equal(5, row.Length);
                foreach (int id in row)
                {
                    // Each step gives five slots, where 0 is an empty slot and any other id must
                    // name a known monster; step 21 is past the table and gives null.
                    if (id != 0)
                    {
                        Assert.NotNull(CfgMonster.Get(id));
                    }
                }
            }
            Assert.Null(CfgLevel.GetStepMonster(level, 21));
        }
    }

    [Fact]
    public void DaysPastTheLastLevelReuseLevels()
    {
        TestGame.NewSave();
        TestGame.Run();
        int count = CfgLevel.listAll.Count;
        // The pairs fit a wrap-around: day count+3 reuses level 3 and day 2*count the last level
        // again.
        var expected = new Dictionary<int, int> { { count, count }, { count + 3, 3 }, { 2 * count, count } };
        foreach (var pair in expected)
        {
            GameManager.Instance.currLevel = pair.Key;
            Assert.Equal(pair.Value, GameMath.GetCurrUseConfigLevel());
        }
    }
}
