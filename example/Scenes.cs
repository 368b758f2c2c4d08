// The host's part of the Unity scenes: for each script, the objects, tags, prefabs and inspector
// values that it looks up, built as its scene would hold them.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Each name matches a case of Build and is listed in the usage line and in the error for an
    /// unknown scene.
    /// </summary>
    public static readonly string[] Names =
        { "GlobalRanking", "EventRanking", "LoadEvents", "LoadSkippersBUP", "LoadSkippersLive", "LoadSkippersLive1", "SubCamera", "Singleton" };

    public static void Build(string scene, string argument = null)
    {
        // Reset comes first, so that nothing of a scene built before stays, nor its prefs, input
        // or screen settings.
        Engine.Reset();
        // One font serves every script of the scene; the screen text shows a font field by this
        // name, since Object.ToString gives the name.
        Font font = new Font { name = "Arial" };
        switch (scene)
        {
            case "GlobalRanking":
                GameObject main = new GameObject("Main", typeof(LoadSkippersGameArcadeBeta), typeof(GlobalRanking));
                main.GetComponent<LoadSkippersGameArcadeBeta>().showGlobalRankingWindow = true;
                main.GetComponent<GlobalRanking>().showGlobalRanking = true;
                break;
            case "EventRanking":
                GameObject ranking = new GameObject("Main", typeof(LoadSkippersGameArcadeBeta), typeof(EventRanking), typeof(RankingOpener));
                ranking.GetComponent<LoadSkippersGameArcadeBeta>().showGlobalRankingWindow = true;
                // Null when the host gave no event id; RankingOpener hands it on in its Start.
                ranking.GetComponent<RankingOpener>().eventId = argument;
                break;
            case "LoadEvents":
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                LoadEvents events = new GameObject("Events").AddComponent<LoadEvents>();
                GameObject evento = new GameObject("evento", typeof(clickEvent), typeof(SpriteRenderer));
                Child(evento, "Text", typeof(TextMesh));
                Child(evento, "Flag", typeof(SpriteRenderer));
                // The marker, with its Text and Flag children, leaves the scene as a prefab, so it
                // gets no messages and only its copies from Instantiate show.
                events.evento = Engine.Prefab(evento).transform;
                events.f = font;
                break;
            case "LoadSkippersBUP":
                MainCamera();
                LoadSkippersBUP replay = new GameObject("Race").AddComponent<LoadSkippersBUP>();
                replay.f = font;
                replay.skipper = Skipper();
                replay.leg = Prefab("leg");
                replay.infowindow = InfoWindow("infowindow");
                break;
            case "LoadSkippersLive":
                MainCamera();
                LoadSkippersLive live = new GameObject("Race").AddComponent<LoadSkippersLive>();
                live.f = font;
                live.skipper = Skipper();
                live.leg = Prefab("leg");
                live.infowindow = InfoWindow("infowindow");
                live.infowindowLeg = InfoWindow("infowindowLeg");
                live.redTexture = new Texture2D(1, 1) { name = "red" };
                // The same material is the starting skybox and the script's sunny one, so the
                // screen text reads skybox: Sunny until the script sets another.
                live.sunnySkybox = RenderSettings.skybox = new Material { name = "Sunny" };
                live.cloudySkybox = new Material { name = "Cloudy" };
                live.sunsetSkybox = new Material { name = "Sunset" };
                break;
            case "LoadSkippersLive1":
                new GameObject("Socket test").AddComponent<LoadSkippersLive1>().f = font;
                break;
            case "SubCamera":
                // The only object tagged MainCamera in this scene, so Camera.main finds it; it
                // stands 30 units back on z.
                new GameObject("CameraWorld", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -30);
                GameObject ground = new GameObject("Ground");
                new GameObject("CameraOcean", typeof(Camera));
                new GameObject("Ocean Grid");
                GameObject origin = Child(ground, "Origin");
                origin.tag = "Origin";
                // Ground stays at the world origin with no rotation, so Origin's world position is
                // (0, 0, -5).
                origin.transform.localPosition = new Vector3(0, 0, -5);
                SubCamera globe = new GameObject("SubCamera").AddComponent<SubCamera>();
                globe.f = font;
                globe.circleLeg = Prefab("circleLeg", typeof(LineRenderer));
                globe.sunnySkybox = new Material { name = "Sunny" };
                globe.spaceSkybox = RenderSettings.skybox = new Material { name = "Space" };
                break;
            case "Singleton":
                // Three runs, with no, one and two Manager holders; each Singleton call resets the
                // scene, so the objects listed are those of that run only.
                for (int n = 0; n <= 2; n++)
                {
                    Manager instance = Singleton(n);
                    Console.WriteLine("Singleton with " + n + " in the scene: the instance is on " + instance.name + "; objects: "
                        + string.Join(", ", UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Select(g => g.name)));
                }
                break;
            default:
                throw new ArgumentException("unknown scene " + scene + "; the scenes: " + string.Join(", ", Names));
        }
    }

    // A scene with that many objects holding a Manager, and the instance that the singleton gives.
    public static Manager Singleton(int instances)
    {
        // No frame runs here, so no Start or Update of the holders is called before Instance is
        // read.
        Engine.Reset();
        for (int i = 1; i <= instances; i++)
            new GameObject("Manager holder " + i, typeof(Manager));
        return Manager.Instance;
    }

    /// <summary>
    /// Three AudioSource components on one object; GetComponents returns them in the order they
    /// were added.
    /// </summary>
    static void MainCamera() =>
        new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource)) { tag = "MainCamera" };

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        // The parent setter keeps the child's world position, which starts at the origin, so under
        // an untransformed parent its local position stays zero.
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Made in the scene, then taken out with its children by Engine.Prefab, so only the copies
    /// that Instantiate makes take part in frames.
    /// </summary>
    static Transform Prefab(string name, params Type[] components) => Engine.Prefab(new GameObject(name, components)).transform;

    static Transform InfoWindow(string name) => Prefab(name, typeof(GUIText), typeof(GUITexture), typeof(infowindow));

    static Transform Skipper()
    {
        GameObject skipper = new GameObject("skipper");
        // The Animator sits three levels down, at skipper/Model/Blue26/Spinaker; Transform.Find
        // here looks only at direct children, so each level must be found in turn.
        Child(Child(Child(skipper, "Model"), "Blue26"), "Spinaker", typeof(Animator));
        return Engine.Prefab(skipper).transform;
    }
}

// The game's menu, EventRanking's caller: hands it the event and starts its download.
public class RankingOpener : MonoBehaviour
{
    public string eventId;

    void Start()
    {
        EventRanking ranking = GetComponent<EventRanking>();
        ranking.eventId = eventId;
        // Start runs in the first frame; Engine.Run takes the coroutine's first step at once, so
        // the download begins within that frame.
        StartCoroutine(ranking.loadRanking());
    }
}

// The small subclass that the Singleton scene runs.
public class Manager : Singleton<Manager>
{
    public static Manager Instance => (Manager)mInstance;
}
