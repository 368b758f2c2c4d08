/*
 * Checks the LoadEvents scene on a Windows editor platform. After two frames, its event markers
 * hang from the main camera, drawn black when unlocked and red when locked by the "grounds" pref.
 * The keys and the exit button must change the prefs and the level.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventsTests
{
    static clickEvent[] Markers(string grounds)
    {
        // The pref is written after the build but before any frame runs, so the frames that load
        // the scene already find it.
        Host.Build("LoadEvents", platform: RuntimePlatform.WindowsEditor);
        if (grounds != null)
            PlayerPrefs.SetString("grounds", grounds);
        Host.Frames(2);
        Assert.True(GameObject.Find("Events").GetComponent<LoadEvents>().loaded);
        return Host.All<clickEvent>();
    }

    static Color ColorOf(clickEvent marker) => marker.GetComponent<SpriteRenderer>().color;

    [Fact]
    public void Markers_follow_the_events_and_the_unlocked_grounds()
    {
        // gameX names no event, so it adds no marker and three remain; Napoli, listed in grounds,
        // is drawn black like Bilbao.
        clickEvent[] markers = Markers("gameNapoli;gameX");
        Assert.Equal(new[] { "gameBilbao", "gameBrest", "gameNapoli" }, markers.Select(m => m.eventId));
        Assert.Equal(new[] { Color.black, Color.red, Color.black }, markers.Select(ColorOf));
        clickEvent brest = markers[1];
        Assert.Equal(("Brest", "FRA", "Brittany coastal race"), (brest.name, brest.country, brest.description));
        Assert.Same(Camera.main.transform, brest.transform.parent);
        Host.Near(new Vector3(0, 3, 20), brest.transform.localPosition);
        TextMesh text = brest.transform.Find("Text").GetComponent<TextMesh>();
        Assert.Equal(("Brest", Color.red), (text.text, text.color));
        Transform flag = brest.transform.Find("Flag");
        Assert.Equal("FRA", flag.GetComponent<SpriteRenderer>().sprite.texture.name);
        Host.Near(new Vector3(2.5f, -4, 0), flag.localPosition);
        // The default tolerance of 0.01 is about the size of this scale vector itself, so a finer
        // one is used.
        Host.Near(new Vector3(0.01f, 0.01f, 0.01f), flag.localScale, 0.0001f);
    }

    [Fact]
    public void Positions_read_the_same_where_the_decimal_mark_is_a_comma()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Spanish formatting writes 4,5 for 4.5; the culture is put back in finally so later tests
        // run as before.
        CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        try
        {
            Host.Near(new Vector3(4.5f, -1.5f, 20), Markers(null)[2].transform.localPosition);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Without_grounds_only_Bilbao_is_unlocked()
    {
        Assert.Equal(new[] { Color.black, Color.red, Color.red }, Markers(null).Select(ColorOf));
    }

    [Fact]
    public void Keys_set_cash_and_clear_prefs_and_exit_asks_for_the_main_level()
    {
        Markers("gameBrest");
        // Keys stay held until removed, so h is already down in the frame that the exit click
        // runs.
        Engine.Keys.Add("h");
        Host.Click("EXIT TO MAIN");
        Assert.Equal("OceanIndieMobileGameFin", Engine.Level);
        Assert.Contains("cash=1000", Engine.ScreenText());
        Engine.Keys.Add("r");
        Host.Frames(1);
        Assert.EndsWith("prefs: \n", Engine.ScreenText());
    }
}
