using System.Linq;
using UnityEngine;
using Xunit;

public class GlobeTests
{
    /// <summary>
    /// Turns (0,0,-5) by lon about x and lat about y, giving a point 5 units from the globe's
    /// centre where a track point is expected.
    /// </summary>
    static Vector3 OnGlobe(float lat, float lon) => Quaternion.Euler(lon, lat, 0) * new Vector3(0, 0, -5);

    [Fact]
    public void The_globe_draws_the_track_and_switches_views()
    {
        Host.Build("SubCamera");
        Host.Frames(2);
        LineRenderer line = Host.All<LineRenderer>().Single();
        Assert.Same(GameObject.Find("Ground").transform, line.transform.parent);
        Host.Near(OnGlobe(43.37f, -3.05f), line.GetPosition(0));
        Host.Near(OnGlobe(25.73f, -80.13f), line.GetPosition(15));
        // Each string is one drawn row; the last is a four-column table header that also holds a
        // BOAT label.
        Assert.Equal(new[] { "EXIT", "RACE TIME: 00:00", "BOAT", "TOP5", "FLEET", "#|BOAT|DIST.|BS" }, Host.Rows());
        Assert.Equal(Color.green, Host.ColorOf("TOP5"));
        Assert.Null(GameObject.Find("CameraOcean"));

        Host.Click("BOAT");
        Assert.Null(GameObject.Find("CameraWorld"));
        Assert.NotNull(GameObject.Find("CameraOcean"));
        Assert.NotNull(GameObject.Find("Ocean Grid"));
        Assert.Equal("Sunny", RenderSettings.skybox.name);
        Assert.Equal(new[] { Color.green, Color.black }, new[] { Host.ColorOf("BOAT"), Host.ColorOf("TOP5") });
        Host.Click("FLEET");
        Assert.NotNull(GameObject.Find("CameraWorld"));
        Assert.Null(GameObject.Find("Ocean Grid"));
        Assert.Equal("Space", RenderSettings.skybox.name);
        Assert.Equal(new[] { Color.green, Color.black }, new[] { Host.ColorOf("FLEET"), Host.ColorOf("BOAT") });
        Host.Click("EXIT");
        Assert.Equal("Menu", Engine.Level);
    }

    [Fact]
    public void Dragging_turns_the_globe_and_scrolling_zooms_it()
    {
        Host.Build("SubCamera");
        Host.Frames(1);
        Transform ground = GameObject.Find("Ground").transform;
        Engine.MouseDown = true;
        Engine.Axes["Mouse X"] = 1;
        Host.Frames(1);
        // One frame with the left button down and Mouse X at 1 turns Ground by 2 degrees.
        Assert.InRange(Quaternion.Angle(Quaternion.identity, ground.rotation), 1.99f, 2.01f);
        Engine.MouseDown = false;
        LineRenderer line = Host.All<LineRenderer>().Single();
        Engine.Scroll = new Vector2(0, 1);
        Host.Frames(1);
        // One scroll step of 1 leaves Ground at z = -2.5.
        Host.Near(new Vector3(0, 0, -2.5f), ground.position);
        // The points are in the turned and moved globe's own space: they stay where they were.
        Host.Near(OnGlobe(43.37f, -3.05f), line.GetPosition(0));
    }

    [Fact]
    public void In_Chrome_the_scroll_axis_moves_the_camera_instead()
    {
        Host.Build("SubCamera", platform: RuntimePlatform.WebGLPlayer);
        Host.Frames(1);
        Assert.Contains(Engine.Log, line => line.StartsWith("ExternalEval try{SendMessage('SubCamera', 'setBrowser'"));
        // No page runs the logged script here, so the test delivers setBrowser itself, with 5.
        Engine.SendMessage("SubCamera", "setBrowser", 5);
        Engine.Axes["Mouse ScrollWheel"] = 1;
        Engine.Scroll = new Vector2(0, 1);
        Host.Frames(1);
        // After setBrowser, the same scroll moves the main camera to z = -29.75 and leaves Ground
        // at the origin.
        Host.Near(new Vector3(0, 0, -29.75f), Camera.main.transform.position);
        Host.Near(Vector3.zero, GameObject.Find("Ground").transform.position);
    }

    [Fact]
    public void FromMatrix4x4_gives_back_position_rotation_and_scale()
    {
        // A rotation about all three axes, so that a mixed-up axis order would change the
        // recovered rotation.
        Quaternion rotation = Quaternion.Euler(30, 45, 60);
        Transform target = new GameObject("target").transform;
        SubCamera.FromMatrix4x4(target, Matrix4x4.TRS(new Vector3(1, 2, 3), rotation, new Vector3(1, 1, 1)));
        Host.Near(new Vector3(1, 2, 3), target.position);
        Host.Near(new Vector3(1, 1, 1), target.localScale);
        Assert.InRange(Quaternion.Angle(rotation, target.rotation), 0, 0.1f);
        // Unequal scales show that each axis comes back in its own component.
        Host.Near(new Vector3(2, 3, 4), SubCamera.GetScale(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(2, 3, 4))));
    }
}
