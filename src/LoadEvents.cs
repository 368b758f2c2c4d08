/*
 * Builds a map of event markers from a JSON list fetched over the web and draws a scaled exit
 * button over it. Start first reads the ids saved under the "grounds" preference. It then
 * downloads the list and, for each entry, places an instance of the evento prefab under the main
 * camera, fills its clickEvent fields and colours it by whether its id was saved. Update rebuilds
 * the GUI scaling matrix each frame, and OnGUI applies it before laying out the button.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class LoadEvents : MonoBehaviour {

	/// <summary>
	/// Set to true only after every entry of the downloaded list has been given a marker.
	/// </summary>
	public bool loaded;
	public Transform evento;
	public Font f;
	private Matrix4x4 matrix;
	public string message;
	public bool showAlert;

	/// <summary>
	/// Ids read from the "grounds" preference. Only key presence is checked, and every value is
	/// true.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, bool> grounds = new System.Collections.Generic.Dictionary<string, bool>();

	/// <summary>
	/// Reference resolution that GUI coordinates are written in. Update scales it to the real
	/// screen.
	/// </summary>
	private float virtualWidth = 1200;
	private float virtualHeight = 700;
	private float dpi = 96;

	private string s = "s";

	/// <summary>
	/// Runs as a coroutine so the web request can be awaited without blocking frames.
	/// </summary>
	IEnumerator Start(){
		// In the Windows editor s is emptied, so the request below uses http instead of https.
		if (Application.platform == RuntimePlatform.WindowsEditor) {
				s = "";
		}
	
		var temp = PlayerPrefs.GetString("grounds");
		string[] ach = temp.Split(';');
		for (int i=0; i<ach.Length;i++){
			// Dictionary.Add throws on a repeated key, so the saved string must not list the same
			// id twice.
			grounds.Add(ach[i],true);
		}
		
		string url ="http"+s+"://srv2.regatta-events.example/ServletEventsGame";
		Debug.Log(url);
		WWW www = new WWW(url);
		yield return www;
		// The response is read as a JSON array of objects with position, idEventoInshoreTT, name,
		// country and description fields.
		JsonData json = JsonMapper.ToObject(www.text);

		for (int i=0; i<json.Count; i++) {			
			Transform eventObject = Instantiate(evento) as Transform;
			eventObject.parent = Camera.main.transform; 	
			// "position" holds "x;y" as text with a '.' decimal point whatever the locale; "3.5;-2"
			// places the marker at (3.5, -2, 20) in front of the camera it follows.
			eventObject.localPosition = new Vector3(float.Parse(json[i]["position"].ToString().Split(';')[0], System.Globalization.CultureInfo.InvariantCulture),float.Parse(json[i]["position"].ToString().Split(';')[1], System.Globalization.CultureInfo.InvariantCulture),20);
			eventObject.GetComponent<clickEvent>().eventId = json[i]["idEventoInshoreTT"].ToString();
			eventObject.GetComponent<clickEvent>().name = json[i]["name"].ToString();
			eventObject.GetComponent<clickEvent>().country = json[i]["country"].ToString();
			eventObject.GetComponent<clickEvent>().description = json[i]["description"].ToString();
			eventObject.Find("Text").GetComponent<TextMesh>().text = json[i]["name"].ToString();
			// Saved ids and the id gameBilbao get a black marker and text, and all others are red.
			// Both branches load the flag from Resources/Images/<country> and place it the same
			// way.
			if (grounds.ContainsKey(json[i]["idEventoInshoreTT"].ToString()) || json[i]["idEventoInshoreTT"].ToString().Equals("gameBilbao")){
				eventObject.GetComponent<SpriteRenderer>().color = Color.black;
				eventObject.Find("Text").GetComponent<TextMesh>().color = Color.black;
				Texture2D sprites = (Texture2D)Resources.Load("Images/"+json[i]["country"].ToString());
				Rect rec = new Rect(0, 0, sprites.width, sprites.height);
				eventObject.Find("Flag").GetComponent<SpriteRenderer>().sprite = Sprite.Create(sprites, rec, new Vector2(0, 0), 1);
				eventObject.Find("Flag").localScale = new Vector3(0.01f,0.01f,0.01f);
				eventObject.Find("Flag").localPosition = new Vector3(2.5f,-4f,0f);
			}else{
				eventObject.GetComponent<SpriteRenderer>().color = Color.red;
				eventObject.Find("Text").GetComponent<TextMesh>().color = Color.red;
				Texture2D sprites = (Texture2D)Resources.Load("Images/"+json[i]["country"].ToString());
				Rect rec = new Rect(0, 0, sprites.width, sprites.height);
				eventObject.Find("Flag").GetComponent<SpriteRenderer>().sprite = Sprite.Create(sprites, rec, new Vector2(0, 0), 1);
				eventObject.Find("Flag").localScale = new Vector3(0.01f,0.01f,0.01f);	
				eventObject.Find("Flag").localPosition = new Vector3(2.5f,-4f,0f);
			}
		}
	
		loaded = true;
	}
	void OnGUI(){
		GUI.matrix = matrix;
		GUI.skin.button.font = f;
		GUI.skin.button.fontSize = 36;
		GUI.backgroundColor = Color.green;
		// The 400x50 area is centred in the 1200-wide virtual space: (1200-400)/2 = 400.
		GUILayout.BeginArea(new Rect((virtualWidth-400)/2,600,400,50));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("EXIT TO MAIN")) {
			Application.LoadLevel("OceanIndieMobileGameFin");
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}


	void Update(){
		// On a 2400x1400 screen the scale is (2, 2), so the button area's left edge at 400 lands
		// at pixel 800.
		matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (Screen.width / virtualWidth, Screen.height / virtualHeight, 1));
		// Holding r deletes all saved preferences, including grounds, and clears the asset cache.
		// Holding h sets cash to 1000. Both run on every frame the key is held.
		if (Input.GetKey("r")){
			PlayerPrefs.DeleteAll();
			Caching.CleanCache();
		}	
		if (Input.GetKey("h")){
			PlayerPrefs.SetInt("cash", 1000);
		}
		Debug.Log(Screen.height+"-"+Screen.width+"");
	}

}
