/*
 * Starts the game from a fresh save and checks the main panel, then checks that progress written
 * before quitting is restored on the next run, with neither the story nor the guide shown again.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsMainPanel()
    {
        TestGame.NewSave();
        string screen = TestGame.Run("show");
        // A regex is used so the money label's position is not pinned, only its text.
        Assert.Matches("HeadPlane/Money/moneyNum @\\S+ \"0\"", screen);
        Assert.Contains("BtnGame/Text @375,634 \"第1天营业\"", screen);
        Assert.Contains("music: Bgm01", screen);
    }

    [Fact]
    public void SavedProgressIsKeptAndStoryNotReplayed()
    {
        TestGame.NewSave();
        // The story fades on taps (each after the fade before it ends), then the first guide bubble closes on a tap.
        string first = TestGame.Run("wait 1", "tap", "wait 1.1", "tap", "wait 1.1", "show", "tap",
            () => { GameManager.Instance.goldNum = 250; GameManager.Instance.currLevel = 4; }, "quit");
        // The show step ran after both story fades but before the closing tap, so the dump has no
        // story nodes yet still holds the guide bubble and the hand.
        Assert.DoesNotContain("Story/", first);
        Assert.Contains("Guide/Talk/Text @375,817 \"开始第一天的营业吧。\"", first);
        Assert.Contains("MainPanel(Clone)/Hand", first);
        // The second run reads the values written before quit; this check runs in the game after a
        // one second wait and expects guide step 3.
        string second = TestGame.Run("wait 1", "show", () => Assert.Equal(3, GameManager.Instance.guideStep));
        Assert.Matches("HeadPlane/Money/moneyNum @\\S+ \"250\"", second);
        Assert.Contains("\"第4天营业\"", second);
        Assert.DoesNotContain("Story/", second);
        Assert.DoesNotContain("Guide/", second);
    }
}
