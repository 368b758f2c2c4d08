/*
 * Fetches an event's global ranking from a server as JSON and draws it as a scaled, scrollable
 * IMGUI window with rank, boat and time columns. A caller runs loadRanking as a coroutine. It
 * parses the response into rankingList and then sets showGlobalRanking, which OnGUI checks on each
 * pass before drawing the table. The CLOSE button clears that flag here and on the
 * LoadSkippersGameArcadeBeta component of the object named Main. sendMessage posts a chat message
 * as JSON and, on success, starts the loadChat coroutine and clears the typed text.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class EventRanking : MonoBehaviour {
	private bool texterased = false;
	private JsonData rankingList;
	public bool showGlobalRanking=false;

	private Rect windowRect;
	private Texture2D background;

	private Vector2 scrollPosition;
	private Vector2 scrollCountries;
	private Matrix4x4 matrix;
	public string eventId = string.Empty;

	string initText = "Click to write a message ...";
	/// <summary>
	/// Appended to "http" in each URL, so requests use https, except on Android, where Start clears
	/// it to plain http.
	/// </summary>
	string s = "s";

	// Constant pixel size you want your GUI to be for 1200x700 display
	float virtualWidth = 1200;
	float virtualHeight = 700;

	string text = string.Empty;

	void Start() {
		if (Application.platform == RuntimePlatform.Android) {
			s = string.Empty;
		}

		// Centres the 1004-wide window in the 1200-wide virtual space: (1200-1004)/2 = 98.
		windowRect = new Rect ((virtualWidth-1004)/2, 120, 1004, 550);
		matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / virtualWidth, Screen.height / virtualHeight, 1));

	}


	void OnGUI() {

		
		// Rebuilt on every pass so a resized screen rescales the 1200x700 layout; for example, a
		// 2400x1400 screen gives a scale of 2 on both axes.
		matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / virtualWidth, Screen.height / virtualHeight, 1));
		GUI.matrix = matrix;




		if (showGlobalRanking) { 
			GUI.enabled=true;
			GUI.skin.button.fontSize = 30;
			GUIStyle genericBox = new GUIStyle ();
			// Made once: a texture made on every GUI pass would never be freed.
			if (background == null)
				background = MakeTex (600, 1, new Color (0f, 0f, 0f, 0.8f));
			genericBox.normal.background = background;


			GUI.depth = -10;
			GUILayout.BeginArea (windowRect,genericBox);

			GUI.skin.verticalScrollbarThumb.fixedWidth = 40;
			GUI.skin.verticalScrollbarThumb.fixedHeight = 40;
			GUI.skin.verticalScrollbar.fixedWidth = 40;
			GUI.backgroundColor = Color.blue;



			GUI.skin.button.fontSize = 36;
			GUI.skin.textField.fontSize = 36;
			GUI.skin.textField.alignment = TextAnchor.MiddleCenter;
			GUIStyle genericButton = new GUIStyle (GUI.skin.button);
			genericButton.wordWrap = true; 
			genericButton.fontSize = 36; 

			GUILayout.Space (20);

			GUILayout.BeginHorizontal ();
			GUI.backgroundColor = Color.blue;
			GUILayout.Button ("#", GUILayout.Width(80));
			GUILayout.Button ("BOAT");
			GUILayout.Button ("TIME", GUILayout.Width(190));

			GUI.backgroundColor = Color.black;
			GUILayout.EndHorizontal ();
			GUIStyle genericButton1 = new GUIStyle (GUI.skin.button);
			genericButton1.wordWrap = true; 
			genericButton1.fontSize = 24; 

			scrollPosition = GUILayout.BeginScrollView( scrollPosition);
			// Reads rankingList, which loadRanking assigns before it raises showGlobalRanking.
			for(int i=0;i<rankingList.Count;i++) {
				GUILayout.BeginHorizontal ();
				GUI.backgroundColor = Color.black;

				GUILayout.Button((i+1)+"", GUILayout.Width(80));
				GUILayout.Button (rankingList [i] ["name"].ToString ());
				// The time field is treated as whole seconds: 125 gives min 2 and sec 5, shown as
				// "02:05".
				int time = int.Parse (rankingList [i] ["time"].ToString ());
				int min = time / 60;
				int sec = time - (min * 60);
				string formattedTime = String.Format("{0:00}:{1:00}", min, sec);
				GUILayout.Button (formattedTime, GUILayout.Width(150));
				GUILayout.EndHorizontal ();
			}
			GUILayout.EndScrollView ();

			GUI.backgroundColor = Color.blue;
			GUILayout.Space (20);
			GUILayout.BeginHorizontal ();
			GUI.skin.button.fontSize = 36;
			if (GUILayout.Button ("CLOSE")) {
				showGlobalRanking = false;
				// Also clears the flag kept on the Main object's component, not just the local
				// one.
				GameObject.Find ("Main").GetComponent<LoadSkippersGameArcadeBeta> ().showGlobalRankingWindow = false;
			}
			GUILayout.EndHorizontal ();

				
			GUILayout.EndArea ();
		}
	}

	public IEnumerator loadRanking() {


		string url2="http" + s + "://srv2.game-server.example/ServletGlobalRanking?eventId="+eventId;
		Debug.Log(url2);

		WWW www2 = new WWW(url2);

		yield return www2;

		// Assigned before the flag is set, so OnGUI draws the list parsed from this response.
		rankingList = JsonMapper.ToObject (www2.text);
		showGlobalRanking = true;


	}

	IEnumerator sendMessage() {
		JsonData j = new JsonData ();

		j ["text"] = text;

		j ["name"] = PlayerPrefs.GetString ("namePlayer");

		// Local time in 24-hour form, with the hour not zero-padded.
		j ["timemark"] = System.DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");

		JsonData data = new JsonData ();
		data ["data"]=j;
		Debug.Log (data ["data"].ToJson ());

		Dictionary<string,string> headers = new Dictionary<string,string>();
		headers.Add("Content-Type", "application/json");

		// The body is {"data":{"text","name","timemark"}} encoded as UTF-8 JSON. Passing a body
		// makes WWW send a POST.
		byte[] body = Encoding.UTF8.GetBytes(data.ToJson());
		WWW www2 = new WWW("http" + s + "://srv2.game-server.example/ServletPostChat",body,headers); 
		yield return www2;

		if (www2.error != null)
		{
			Debug.Log (www2.error);
		}
		else 
		{
			// Only runs when the post reports no error; on failure the typed text is kept.
			StartCoroutine ("loadChat");
			text = string.Empty;
		}
	}




	// create a flat colored texture for the background
	private Texture2D MakeTex(int width, int height, Color col)
	{
		// Repeats one colour over width*height pixels; OnGUI asks for a 600x1 strip, which is
		// stretched as the window background.
		Color[] pix = new Color[width * height];
		for (int i = 0; i < pix.Length; ++i){
			pix[i] = col;
		}
		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();
		return result;
	}
}
