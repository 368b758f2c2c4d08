/*
 * Drives the two ranking windows through Host: each test builds a scene, steps frames, reads the
 * rendered rows and clicks buttons, while Engine.Log records the addresses requested. Rows are
 * pipe-separated, with the header first and CLOSE last. Closing must also clear the window flag on
 * the Main object.
 */
using UnityEngine;
using Xunit;

public class RankingTests
{
    /// <summary>
    /// The header, three result rows and the close button, as both windows show them once the
    /// ranking data has arrived.
    /// </summary>
    static readonly string[] Ranking = { "#|BOAT|TIME", "1|AURORA|02:05", "2|BRISA|02:11", "3|CIERZO|10:02", "CLOSE" };

    static void ClosesWithMain()
    {
        Host.Click("CLOSE");
        Assert.Empty(Host.Rows());
        Assert.False(GameObject.Find("Main").GetComponent<LoadSkippersGameArcadeBeta>().showGlobalRankingWindow);
    }

    [Fact]
    public void Global_ranking_shows_rows_once_loaded_then_closes()
    {
        Host.Build("GlobalRanking", platform: RuntimePlatform.Android);
        // One frame in, only the header and the close button exist; the result rows appear a frame
        // later.
        Host.Frames(1);
        Assert.Equal(new[] { "#|BOAT|TIME", "CLOSE" }, Host.Rows());
        Host.Frames(1);
        Assert.Equal(Ranking, Host.Rows());
        ClosesWithMain();
        Assert.False(GameObject.Find("Main").GetComponent<GlobalRanking>().showGlobalRanking);
    }

    [Fact]
    public void Event_ranking_asks_for_its_event_then_closes()
    {
        Host.Build("EventRanking", "gameBilbao", RuntimePlatform.Android);
        Host.Frames(2);
        Assert.Contains("http://srv2.game-server.example/ServletGlobalRanking?eventId=gameBilbao", Engine.Log);
        Assert.Equal(Ranking, Host.Rows());
        ClosesWithMain();
        Assert.False(GameObject.Find("Main").GetComponent<EventRanking>().showGlobalRanking);
    }

    [Fact]
    public void Rankings_off_Android_ask_over_https()
    {
        // With no platform argument the build is not Android, so the request uses https, and no
        // result rows show after two frames.
        Host.Build("GlobalRanking");
        Host.Frames(2);
        Assert.Contains("https://srv2.game-server.example/ServletGlobalRanking", Engine.Log);
        Assert.DoesNotContain("1|AURORA|02:05", Host.Rows());
    }
}
