// Plays the host for the tests: the server stand-in in this process, the example's scenes, and
// frames and clicks through the engine stand-in. The engine is one static scene, so the tests
// run one at a time.
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    static Host()
    {
        GameServer.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:8080");
    }

    public static void Build(string scene, string argument = null, RuntimePlatform platform = RuntimePlatform.LinuxEditor)
    {
        Scenes.Build(scene, argument);
        Application.platform = platform;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    public static void Click(string label)
    {
        Engine.Click = label;
        Engine.Frame();
    }

    // The labels of each row that the last frame drew, "|" between them.
    public static string[] Rows() =>
        Engine.Controls.GroupBy(c => c.Row).Select(r => string.Join("|", r.Select(c => c.Label))).ToArray();

    public static Color ColorOf(string label) => Engine.Controls.First(c => c.Label == label).Color;

    public static T[] All<T>() where T : UnityEngine.Object => (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
}
