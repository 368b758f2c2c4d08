/*
 * Shows a scrollable global ranking of boats and times in an immediate-mode GUI window, drawn on a
 * 1200x700 virtual canvas that is scaled to the real screen. Start launches loadRanking, which
 * downloads a JSON array from the server into rankingList. OnGUI draws that list on every GUI pass
 * while showGlobalRanking is set. sendMessage posts the contents of text as a JSON chat message.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GlobalRanking : MonoBehaviour
{
    bool texterased;

    JsonData rankingList;

    public bool showGlobalRanking;

    Rect windowRect;
    Texture2D background;
    Vector2 scrollPosition;
    Vector2 scrollCountries;
    Matrix4x4 matrix;

    string initText = "Click to write a message ...";
    /// <summary>
    /// Appended to "http" to build the scheme, so requests go over https except on Android, where
    /// Start empties it.
    /// </summary>
    string s = "s";

    float virtualWidth = 1200;
    float virtualHeight = 700;

    string text = string.Empty;

    void Start()
    {
        if (Application.platform.Equals(RuntimePlatform.Android))
        {
            s = string.Empty;
        }

        StartCoroutine("loadRanking");

        // Centres the 1004-wide window on the 1200-unit canvas: (1200 - 1004) / 2 = 98.
        this.windowRect = new Rect((virtualWidth - 1004f) / 2f, 120, 1004, 550);

        matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / virtualWidth, Screen.height / virtualHeight, 1.0f));
    }

    void OnGUI()
    {
        // Rebuilt on every pass so the layout follows any change in screen size; on a 2400x1400
        // screen the scale is 2 on both axes.
        matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / virtualWidth, Screen.height / virtualHeight, 1.0f));

        GUI.matrix = matrix;

        if (showGlobalRanking)
        {
            GUI.enabled = true;
            GUI.skin.button.fontSize = 30;

            GUIStyle bStyle = new GUIStyle();
            // A 600x1 texture in 80% opaque black gives the window its translucent background.
            // Made once: a texture made on every GUI pass would never be freed.
            if (background == null)
                background = MakeTex(600, 1, new Color(0f, 0f, 0f, 0.8f));
            bStyle.normal.background = background;

            GUI.depth = -10;

            GUILayout.BeginArea(this.windowRect, bStyle);

            GUI.skin.verticalScrollbarThumb.fixedWidth = 40;
            GUI.skin.verticalScrollbarThumb.fixedHeight = 40;
            GUI.skin.verticalScrollbar.fixedWidth = 40;

            GUI.backgroundColor = Color.blue;

            GUI.skin.button.fontSize = 36;
            GUI.skin.textField.fontSize = 36;
            GUI.skin.textField.alignment = TextAnchor.MiddleCenter;

            GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
            buttonStyle.wordWrap = true;
            buttonStyle.fontSize = 36;

            GUILayout.Space(20f);

            GUILayout.BeginHorizontal();

            GUI.backgroundColor = Color.blue;
            GUILayout.Button("#", GUILayout.Width(80));
            GUILayout.Button("BOAT");
            GUILayout.Button("TIME",GUILayout.Width( 190));

            GUI.backgroundColor = Color.black;

            GUILayout.EndHorizontal();

            GUIStyle buttonStyle2 = new GUIStyle(GUI.skin.button);
            buttonStyle2.wordWrap = true;
            buttonStyle2.fontSize = 24;

            scrollPosition = GUILayout.BeginScrollView(scrollPosition);

            // rankingList stays null until loadRanking finishes, so until then only the header and
            // the CLOSE button are drawn.
            for (int i = 0; rankingList != null && i < rankingList.Count; i++)
            {
                GUILayout.BeginHorizontal();

                GUI.backgroundColor = Color.black;
                GUILayout.Button((i + 1) + "", GUILayout.Width(80));
                GUILayout.Button(rankingList[i]["name"].ToString());

                // The time field must hold a whole number of seconds, or int.Parse throws. For 125
                // seconds, min is 2 and sec is 5, which is shown as "02:05".
                int seconds = int.Parse(rankingList[i]["time"].ToString());

                int min = seconds / 60;
                int sec = seconds - min * 60;
                string time = string.Format("{0:00}:{1:00}", min, sec);
                GUILayout.Button(time, GUILayout.Width(150));

                GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();

            GUI.backgroundColor = Color.blue;
            GUILayout.Space(20f);

            GUILayout.BeginHorizontal();

            GUI.skin.button.fontSize = 36;
            if (GUILayout.Button("CLOSE"))
            {
                showGlobalRanking = false;
                // Also clears the flag on the component of the object named Main, so that
                // component also sees the window as closed.
                GameObject.Find("Main").GetComponent<LoadSkippersGameArcadeBeta>().showGlobalRankingWindow = false;
            }
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
    }

    IEnumerator loadRanking()
    {
        string url = "http" + s + "://srv2.game-server.example/ServletGlobalRanking";

        Debug.Log(url);

        WWW www = new WWW(url);

        // Suspends the coroutine until the download completes; the response text is then parsed as
        // JSON into rankingList.
        yield return www;

        rankingList = JsonMapper.ToObject(www.text);
    }

    IEnumerator sendMessage()
    {
        // Builds a body of the form {"data":{"text","name","timemark"}}, taking the player name
        // from PlayerPrefs and the local time as the timemark.
        JsonData j = new JsonData();
        j["text"] = text;
        j["name"] = PlayerPrefs.GetString("namePlayer");
        j["timemark"] = System.DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");

        JsonData data = new JsonData();
        data["data"] = j;

        Debug.Log(data["data"].ToJson());

        Dictionary<string, string> headers = new Dictionary<string, string>();

        headers.Add("Content-Type", "application/json");

        byte[] body = System.Text.Encoding.UTF8.GetBytes(data.ToJson());

        WWW www = new WWW("http" + s + "://srv2.game-server.example/ServletPostChat", body, headers);

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            StartCoroutine("loadChat");
            // text is cleared only after a successful post, so after a failed post the message is
            // kept.
            text = string.Empty;
        }
    }

    private Texture2D MakeTex(int width, int height, Color col)
    {
        // Fills width*height pixels with one colour; Apply then uploads them so the texture can be
        // drawn.
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; ++i)
        {
            pix[i] = col;
        }

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }
}
