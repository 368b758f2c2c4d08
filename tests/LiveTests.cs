using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LiveTests
{
    static Transform[] Named(string name) => Host.All<GameObject>().Where(g => g.name == name).Select(g => g.transform).ToArray();

    static Animator Spinaker(Transform boat) => boat.Find("Model").Find("Blue26").Find("Spinaker").GetComponent<Animator>();

    // What eases from the origin toward target stays on the line between them, short of it.
    static void Heading(Vector3 target, Transform moving)
    {
        // For a target of length 100 and a position 40 from the origin, done is 0.4, and the
        // position must lie within 0.5 of target times 0.4.
        float done = moving.position.magnitude / target.magnitude;
        Assert.InRange(done, 0.01f, 0.99f);
        Host.Near(target * done, moving.position, 0.5f);
    }

    [Fact]
    public void Socket_lines_move_their_boats_and_marks()
    {
        Host.Build("LoadSkippersLive");
        Host.Frames(1);
        Assert.Equal(new[] { "Loading..." }, Host.Rows());
        // Runs up to 60 frames, until this feed line has been logged as received.
        for (int i = 0; i < 60 && !Engine.Log.Contains("Received: x/b/B1-0/43.3200;-3.0491"); i++)
            Host.Frames(1);
        Host.Frames(2);
        Transform[] boats = Named("skipper(Clone)"), marks = Named("leg(Clone)");
        Assert.Equal(3, boats.Length);
        // Line x/s/102/43.3223;-3.0505: 0.0223 north and 0.0505 west of the first line's 43.3;-3.0,
        // times 90000; boat 103 at -3.0492 lies on the other side of -3.05.
        Heading(new Vector3(-4545, 0, 2007), boats[1]);
        // By the same rule, 1872 and -4428 are 0.0208 north and 0.0492 west of the first line's
        // position.
        Heading(new Vector3(-4428, 0, 1872), boats[2]);
        // For this mark, 2610 and -4869 are 0.029 north and 0.0541 west.
        Heading(new Vector3(-4869, 0, 2610), marks[2]);
        Assert.Equal(Vector3.zero, marks[1].position);
        Assert.NotEqual(Quaternion.Euler(0, 180, 0), boats[1].rotation);
        // Below, wdq is compared with a look rotation whose x and z are the sine and cosine of 330
        // degrees, -0.5 and 0.866, with a y of 5.
        LoadSkippersLive live = Host.All<LoadSkippersLive>().Single();
        // The wind of 330 degrees.
        Assert.InRange(Quaternion.Angle(Quaternion.LookRotation(new Vector3(-0.5f, 5, 0.866f)), live.wdq), 0, 0.1f);
        // A boat's spi flag must be set exactly when it points more than 120 degrees away from
        // wdq.
        foreach (Transform boat in boats)
            Assert.Equal(Quaternion.Angle(live.wdq, boat.rotation) > 120, Spinaker(boat).GetBool("spi"));
    }

    [Fact]
    public void The_boat_list_chooses_the_followed_boat_and_the_buttons_switch_views()
    {
        Host.Build("LoadSkippersLive");
        Host.Frames(4);
        // At the start BRISA is the followed boat and Helicopter the view; green marks each chosen
        // button.
        Assert.Equal(Color.green, Host.ColorOf("BRISA"));
        Assert.Equal(Color.green, Host.ColorOf("Helicopter"));
        Transform[] boats = Named("skipper(Clone)");
        Host.Click("AURORA");
        Assert.Same(boats[0], Host.All<LoadSkippersLive>().Single().skipperCamera);
        Assert.Same(boats[0], Camera.main.transform.parent);
        Assert.Equal(new[] { Color.green, Color.black }, new[] { Host.ColorOf("AURORA"), Host.ColorOf("BRISA") });
        Engine.Keys.Add("s");
        Host.Frames(1);
        Assert.True(Spinaker(boats[0]).GetBool("spi"));

        Host.Click("Boat");
        Host.Near(new Vector3(-30, 10, 20), Camera.main.transform.localPosition);
        // The Boat view plays the camera's first two audio sources and not the third.
        Assert.Equal(new[] { true, true, false }, Camera.main.GetComponents<AudioSource>().Select(a => a.isPlaying));
        Host.Click("On Board");
        Host.Near(new Vector3(0, 2, -5), Camera.main.transform.localPosition);
        Assert.True(Host.All<LoadSkippersLive>().Single().onboard);
        Host.Click("Sunset");
        Assert.Equal("Sunset", RenderSettings.skybox.name);
        Host.Click("EXIT");
        Assert.Equal("Menu", Engine.Level);
    }

    [Fact]
    public void A_race_of_one_boat_still_loads()
    {
        string skippers = Path.Combine(AppContext.BaseDirectory, "data", "WebSocketServer", "ServletSkippers.json");
        string race = File.ReadAllText(skippers);
        File.WriteAllText(skippers, "[{\"skipperInshoreTT\":\"101\",\"shortName\":\"AURORA\",\"nationality\":\"ESP\"}]");
        try
        {
            Host.Build("LoadSkippersLive");
            Host.Frames(4);
            Assert.True(Host.All<LoadSkippersLive>().Single().loaded);
            // Its button stays black, unlike the green that marks the followed boat in the test
            // above.
            Assert.Equal(Color.black, Host.ColorOf("AURORA"));
        }
        finally
        {
            File.WriteAllText(skippers, race);
        }
    }

    [Fact]
    public void The_test_screen_shows_each_socket_line_in_turn()
    {
        Host.Build("LoadSkippersLive1");
        Host.Click("loading");
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", "WebSocketServer", "TestServlet.txt"));
        List<string> shown = new List<string>();
        // Each frame must show a new top row: a line shown for two frames would be added twice and
        // fail the comparison.
        for (int i = 0; i < 60 && shown.LastOrDefault() != lines[^1]; i++)
        {
            Host.Frames(1);
            if (Host.Rows()[0] != "loading")
                shown.Add(Host.Rows()[0]);
        }
        Host.Frames(2);
        Assert.Equal(lines, shown);
        Assert.Equal(lines[^1], Host.Rows()[0]);
    }

    [Fact]
    public void Without_the_server_the_test_screen_logs_the_error()
    {
        Host.Build("LoadSkippersLive1");
        // The server is restarted in finally, because every later test in the process uses it.
        GameServer.Stop();
        try
        {
            Host.Click("loading");
            for (int i = 0; i < 60 && !Engine.Log.Any(line => line.StartsWith("[error] Error: ")); i++)
                Host.Frames(1);
            Assert.Contains(Engine.Log, line => line.StartsWith("[error] Error: "));
        }
        finally
        {
            GameServer.Start();
        }
    }
}
