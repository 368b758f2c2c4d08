/*
 * Replays a recorded race through Host. After the scene builds, the tests check the boats, marks,
 * per-boat info windows and camera, then step single frames to watch movement, speed labels and
 * the camera's audio sources. Boats() finds boats by clone name, and the tests expect them in
 * AURORA, BRISA, CIERZO order. Playing() reads the main camera's sources in component order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    static Transform[] Boats() => Host.All<GameObject>().Where(g => g.name == "skipper(Clone)").Select(g => g.transform).ToArray();

    static bool[] Playing() => Camera.main.GetComponents<AudioSource>().Select(a => a.isPlaying).ToArray();

    [Fact]
    public void Replay_places_the_boats_and_marks_then_plays_the_tracks()
    {
        Host.Build("LoadSkippersBUP");
        Host.Frames(3);
        Assert.Equal(new[] { "AURORA", "BRISA", "CIERZO" }, Host.Rows());
        Transform[] boats = Boats();
        Assert.Equal(3, boats.Length);
        Assert.Equal(4, Host.All<GameObject>().Count(g => g.name == "leg(Clone)"));
        // The camera starts parented to the second boat at this local offset.
        Assert.Same(boats[1], Camera.main.transform.parent);
        Host.Near(new Vector3(150, 55, -55), Camera.main.transform.localPosition);
        infowindow[] windows = Host.All<infowindow>();
        Assert.Equal(boats, windows.Select(w => w.target));
        Assert.Equal(new[] { "ESP", "FRA", "ITA" }, windows.Select(w => w.GetComponent<GUITexture>().texture.name));
        Assert.Equal("AURORA", windows[0].GetComponent<GUIText>().text);

        Vector3 start = boats[0].position;
        Quaternion heading = boats[0].rotation;
        Host.Frames(1);
        // One frame later only the third camera source is playing.
        Assert.Equal(new[] { false, false, true }, Playing());
        string knots = windows[0].GetComponent<GUIText>().text;
        // The label becomes the name, a new line and a speed with one decimal, such as AURORA then
        // 12.3 knt.
        Assert.Matches(@"^AURORA\n\d+\.\d knt$", knots);
        Host.Frames(1);
        Assert.NotEqual(knots, windows[0].GetComponent<GUIText>().text);
        Assert.NotEqual(start, boats[0].position);
        Assert.True(Quaternion.Angle(heading, boats[0].rotation) > 0);
        // Each info window sits at its boat's viewport point, so it follows the boat on screen.
        Host.Near(Camera.main.WorldToViewportPoint(boats[0].position), windows[0].transform.position);
    }

    [Fact]
    public void Boat_buttons_and_keys_move_the_camera_and_switch_the_sounds()
    {
        Host.Build("LoadSkippersBUP");
        Host.Frames(4);
        Transform[] boats = Boats();
        // Clicking a boat's button reparents the camera to that boat at a much nearer offset.
        Host.Click("AURORA");
        Assert.Same(boats[0], Camera.main.transform.parent);
        Host.Near(new Vector3(-30, 10, 20), Camera.main.transform.localPosition);
        // Key 2 starts the first two sources and stops the third; key 1 below restores the
        // starting offset and the third source alone.
        Engine.Keys.Add("2");
        Host.Frames(1);
        Assert.Equal(new[] { true, true, false }, Playing());
        Engine.Keys.Add("1");
        Host.Frames(1);
        Host.Near(new Vector3(150, 55, -55), Camera.main.transform.localPosition);
        Assert.Equal(new[] { false, false, true }, Playing());
    }

    [Fact]
    public void Boats_share_one_origin_move_smoothly_and_stop_at_the_end_of_their_tracks()
    {
        Host.Build("LoadSkippersBUP");
        Host.Frames(4);
        Transform[] boats = Boats();
        // The race's origin is 43.3;-3.0: AURORA's 43.3213;-3.0501 and CIERZO's 43.3208;-3.0495
        // lie on either side of -3.05, and CIERZO crosses it later.
        Host.Near(new Vector3(-3507, 0, 1491), boats[0].position, 1);
        Host.Near(new Vector3(-3465, 0, 1456), boats[2].position, 1);
        for (int i = 0; i < 30; i++)
        {
            Vector3[] before = boats.Select(b => b.position).ToArray();
            Host.Frames(1);
            for (int b = 0; b < boats.Length; b++)
                Assert.True((boats[b].position - before[b]).magnitude < 50, boats[b].position + " after " + before[b]);
        }
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[error]"));
        // AURORA's last sample, 43.3260;-3.0547.
        Host.Near(new Vector3(-3829, 0, 1820), boats[0].position, 1);
    }
}
