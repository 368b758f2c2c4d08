using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using LitJson;

public class LoadSkippersLive1 : MonoBehaviour {

	public Material sunnySkybox, cloudySkybox, sunsetSkybox;
	private float escora = 0f, twa = 365f;
	public Quaternion wdq;
	private bool spiup = false;
	private bool[] viewBoats = { false, true, false};
	private bool cloudy = false, sunset = false;
	private string racetime = "";
	public Texture2D redTexture;
	public bool onboard = false;
	public Font f;
	public Transform skipper, leg, infowindow, infowindowLeg;
	AudioSource[] sounds;
	JsonData json, json2;
	public bool loaded = false;
	int frame;
	Vector3 camPosition, prevLoc, curLoc;
	public Transform skipperCamera;
	bool firstCamera = false, playingBoat = false, playingOnboard = false;

	bool[] viewStates = {false, true, false};
	bool[] skyboxStates = {true, false, false};
	public int wd = 330;
	bool sunny = true;
	public float acel = 1f;
	private int sizeRatio = 90000;
	// The origin of every position: the first one received, rounded to one decimal.
	float longOrigin = float.NaN, latOrigin = float.NaN;
	bool firstTime = true;
	int index = 1;
	Dictionary<string, Transform> skippers = new Dictionary<string, Transform>();
	Dictionary<string, Transform> legs = new Dictionary<string, Transform>();
	Dictionary<string, Vector3> newPositions = new Dictionary<string, Vector3>();
	Dictionary<string, Vector3> newPositionsLegs = new Dictionary<string, Vector3>();
	List<GameObject> infowindows = new List<GameObject>();
	List<GameObject> infowindowsLegs = new List<GameObject>();
	private float kRadiusOfEarth = 6000f;
	private bool first = true, playingHelicopter = true;

	//reference dimensions
	float virtualWidth = 1200;
	float virtualHeight = 700;

	//matrix that will be used to scale the GUI based on the actual resolution
	Matrix4x4 matrix;

	bool loading = false;

	WebSocket w;

	private string textFromServer = "loading";
	private float secUpdate = 0.3f;

	void Start () {
		// The scale is computed once, so later resolution changes are not picked up. GUI rects
		// below are in 1200x700 units.
		matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, 
							   new Vector3(Screen.width / virtualWidth,
							   Screen.height / virtualHeight, 1));
		TouchInputManager.RenderLayout(LayoutID.PAD, true); 

		TouchInputManager.PassInputToLayout(LayoutID.PAD, true); 
	}

	void OnGUI() {
		
		GUI.matrix = matrix;

		GUI.skin.button.font = f;
		GUI.skin.button.fontSize = 20;

		GUILayout.BeginArea(new Rect(475,300,200,30));
			GUILayout.BeginHorizontal();
				if (GUILayout.Button(textFromServer) && w == null) {
					// A press opens the socket unless one is already open; after an error it opens again.
					StartCoroutine(openConnection());
				}
			GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	

	void Update () {
	}

	IEnumerator openConnection () {

		w = new WebSocket(new Uri("ws://localhost:8080/WebSocketServer/TestServlet"));

		Debug.Log ("Connect!");

		yield return StartCoroutine(w.Connect());

		// This polls once per frame. RecvString returns null when nothing has arrived. The loop
		// ends only on an error, which then closes the socket.
		while (true) {
			string reply = w.RecvString();
			if (reply != null) {
				Debug.Log ("Received: "+reply);
				textFromServer = reply;
			}
			if (w.error != null) {
				Debug.LogError ("Error: "+ w.error);
				break;
			}
			yield return 0;
		}
		w.Close();
		w = null;
	}

	double distance(double lat1, double lon1, double lat2, double lon2, char unit) {
		double theta = lon1 - lon2;
		// This is the spherical law of cosines. For identical points, rounding can push the value
		// just above 1, so it is capped at 1 before Acos.
		double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
		dist = Math.Acos(Math.Min(dist, 1));
		dist = rad2deg(dist);
		// Degrees of arc become statute miles: 60 nautical miles per degree, times 1.1515.
		dist = dist * 60 * 1.1515;
		// 'K' gives kilometres and 'N' gives nautical miles. Any other char leaves statute miles.
		if (unit == 'K') {
			dist = dist * 1.609344;
		} else if (unit == 'N') {
			dist = dist * 0.8684;
		}
		return (dist);
	}

	double deg2rad(double deg) {
		return (deg * Math.PI / 180.0);
	}

	double rad2deg(double rad) {
		return (rad / Math.PI * 180.0);
	}

	Texture2D MakeTex( int width, int height, Color col ) {
		Color[] pix = new Color[width * height];
		for(int i = 0; i < pix.Length; ++i)
		{
			pix[ i ] = col;
		}
		Texture2D result = new Texture2D( width, height );
		result.SetPixels( pix );
		// Apply uploads the pixels set above so the texture shows them.
		result.Apply();
		return result;
	}

	void updateSkipper(string[] parameters) {

		string longSplit = parameters[3];
		// Only the part after the whole degrees is kept, with its sign, so whole degrees are
		// dropped. parameters[3] must look like "a;b", or Split/indexing throws. The value is
		// then taken relative to the origin. For example, "12.3456;..." gives 0.3456, and with
		// an origin of 0.3 that leaves 0.0456.
		float Long = (float)(double.Parse (longSplit.Split (';')[0], CultureInfo.InvariantCulture) % 1);
		if (float.IsNaN(longOrigin))
			longOrigin = (float)Math.Round(Long, 1);
		float distLong = Long - longOrigin;

		float Lat = (float)(double.Parse (longSplit.Split(';') [1], CultureInfo.InvariantCulture) % 1);
		if (float.IsNaN(latOrigin))
			latOrigin = (float)Math.Round(Lat, 1);
		float distLat = Lat - latOrigin;

		// Latitude maps to x and longitude to z. With sizeRatio 90000, 0.0456 becomes about 4104
		// units.
		float x = distLat * sizeRatio;
		float z = distLong * sizeRatio;

		Vector3 pos = new Vector3(x, 0, z);

		// This is keyed by parameters[2], so a repeated key overwrites the earlier position.
		newPositions[parameters[2]] = pos;
	}

	void updateLeg(string[] parameters) {

		string longSplit = parameters[3];
		float Long = (float)(double.Parse (longSplit.Split (';')[0], CultureInfo.InvariantCulture) % 1);
		if (float.IsNaN(longOrigin))
			longOrigin = (float)Math.Round(Long, 1);
		float distLong = Long - longOrigin;

		float Lat = (float)(double.Parse (longSplit.Split(';') [1], CultureInfo.InvariantCulture) % 1);
		if (float.IsNaN(latOrigin))
			latOrigin = (float)Math.Round(Lat, 1);
		float distLat = Lat - latOrigin;

		float x = distLat * sizeRatio;
		float z = distLong * sizeRatio;

		Vector3 pos = new Vector3(x, 0, z);

		// This is keyed by parameters[2], so a repeated key overwrites the earlier leg position.
		newPositionsLegs[parameters[2]] = pos;
	}
}
