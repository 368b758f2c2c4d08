/*
 * Fetches a race's boat tracks and course marks as JSON over HTTP, then replays the tracks in
 * Unity with one boat model and one label per competitor and markers for the marks. Start launches
 * loadJson once as a coroutine. It fills skippers and infowindows in the same order as the JSON
 * entries, adds mark markers to legs, and finally sets loaded, which gates both Update and OnGUI.
 * On each loaded frame, Update moves every boat toward its track sample at index, refreshes its
 * label with a speed estimate, advances index, and handles camera keys and audio. Positions arrive
 * as "lat;lon" strings, are cut to fractional degrees and are scaled by sizeRatio from a shared
 * origin.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

public class LoadSkippersBUP : MonoBehaviour {

	public Font f;
	public Transform skipper;
	public Transform leg;
	public Transform infowindow;

	private AudioSource[] sounds;
	private JsonData json;
	private JsonData json2;
	private bool firstTime = true;

	/// <summary>
	/// World units per fractional degree. Every placement multiplies a degree offset by this value.
	/// </summary>
	private int sizeRatio = 70000;
	/// <summary>
	/// Track sample being replayed. It starts at 1 because sample 0 is used for spawning, and it
	/// grows by one on each loaded frame, so playback speed follows the frame rate.
	/// </summary>
	private int index = 1;
	private List<Transform> skippers = new List<Transform>();
	private List<Transform> legs = new List<Transform>();
	private List<GameObject> infowindows = new List<GameObject>();

	public bool loaded = false;
	private int frame = 0;

	private float kRadiusOfEarth = 6000;

	// The race's origin: the first boat's start, rounded to one decimal, set in loadJson.
	private float latitudOrigen;
	private float longitudOrigen;

	private Vector3 camPosition;
	private Vector3 prevLoc;
	private Vector3 curLoc;

	/// <summary>
	/// Boat the camera is parented to and looks at. loadJson first sets it to the second boat, and
	/// the OnGUI buttons change it later.
	/// </summary>
	public Transform skipperCamera;

	/// <summary>
	/// Stays true until the first Update call has started the audio.
	/// </summary>
	private bool first = true;
	private bool firstCamera;

	void Start () {
		// The cap matters because index advances once per frame, so it also caps replay speed.
		Application.targetFrameRate = 20;

		StartCoroutine(loadJson());
	}

	void OnGUI ()
	{
		if (loaded) {
			GUI.skin.button.font = f;
			GUI.skin.button.fontSize = 20;
			// The json entries and skippers share the same order, so button i follows boat i.
			for(int i = 0; i < json.Count; i++)
			{
				GUILayout.BeginHorizontal();
				if (GUILayout.Button(json[i]["shortName"].ToString()))
				{
					skipperCamera = skippers[i];
					Camera.main.transform.parent = skipperCamera;
					// Same close offset as the "2" key, but the sounds are left unchanged.
					Camera.main.transform.localPosition = new Vector3(-30, 10, 20);
				}

				GUILayout.EndHorizontal();
			}
		}
	}

	void Update()
	{
		if (first)
		{
			
			// The main camera needs at least three AudioSources. Before loading, all play except
			// the third; after loading only the third plays. Keys 1 and 2 toggle between these two
			// sets.
			sounds = Camera.main.GetComponents<AudioSource>();
			for (int i = 0; i < sounds.Length; i++)
			{
				sounds[i].Play();
			}
			sounds[2].Stop();
			first = false;
		}
		
		if (loaded)
		{
			if (firstTime)
			{
				sounds[0].Stop();
				sounds[1].Stop();
				sounds[2].Play();
				firstTime = false;
			}

			for (int i = 0; i < json.Count; i++)
			{
				// Skippers
				// A boat whose track has ended stays at its last sample.
				int last = json[i]["tracking"].Count - 1;
				string position = json[i]["tracking"][Math.Min(index, last)]["position"].ToString();

				// Only the part after the whole degrees is kept, with its sign, so 43.4567 becomes
				// 0.4567 and -3.0105 becomes -0.0105; positions must be "lat;lon".
				float latitud = (float) (double.Parse(position.Split(';')[0], CultureInfo.InvariantCulture) % 1);
				float longitud = (float) (double.Parse(position.Split(';')[1], CultureInfo.InvariantCulture) % 1);

				// Every boat and mark is placed from the same origin; with sizeRatio 70000 and an
				// origin of 0.5, 0.4567 gives (0.4567 - 0.5) * 70000 ≈ -3031 world units.
				float latitudScaled = (latitud - latitudOrigen) * sizeRatio;
				float longitudScaled = (longitud - longitudOrigen) * sizeRatio;

				Transform t = skippers[i];

				// Rotation uses a t of about 0.05 at 20 fps, so a boat turns only about 5% of the
				// way per frame. Position uses Time.deltaTime * 30, which is about 1.5;
				// Vector3.Lerp clamps that to 1, so the boat lands on its sample each frame.
				t.rotation = Quaternion.Lerp (t.rotation, Quaternion.LookRotation (new Vector3 (longitudScaled, 0, latitudScaled) - t.position), Time.deltaTime * 1);

				t.position = Vector3.Lerp(t.position, new Vector3(longitudScaled, 0, latitudScaled), Time.deltaTime * 30);

				// Infowindows (game object)
				string positionInfo = json[i]["tracking"][Math.Min(index+1, last)]["position"].ToString();
				float latitudInfo = (float) (double.Parse(positionInfo.Split(';')[0], CultureInfo.InvariantCulture) % 1);
				float longitudInfo = (float) (double.Parse(positionInfo.Split(';')[1], CultureInfo.InvariantCulture) % 1);
				// Distance from this sample to the next, in nautical miles from the 'N' unit,
				// times 3600. On a finished track both reads use the last sample, so the label
				// shows 0.0.
				double speed = distance(latitud, longitud, latitudInfo, longitudInfo, 'N') * 3600;

				GameObject go = infowindows[i];
				go.GetComponent<GUIText>().text = json[i]["shortName"].ToString() +"\n"+ speed.ToString ("F1") + " knt";
			}
			// Incremented after the loop so that every boat reads the same sample number in a
			// frame.
			index++;
			if (Input.GetKeyDown("1"))
			{
				Camera.main.transform.parent = skipperCamera;
				Camera.main.transform.localPosition = new Vector3(150, 55, -55);
				sounds[0].Stop();
				sounds[1].Stop();
				sounds[2].Play();
			}
			if (Input.GetKeyDown("2"))
			{
				Camera.main.transform.parent = skipperCamera;
				Camera.main.transform.localPosition = new Vector3(-30, 10, 20);
				sounds[0].Play();
				sounds[1].Play();
				sounds[2].Stop();
			}

			// The arrow keys nudge the camera along world axes at 20 units per second, and the
			// LookAt below keeps it aimed at the followed boat.
			if (Input.GetKey(KeyCode.RightArrow))
			{
				Camera.main.transform.position += Vector3.right * 20 * Time.deltaTime;
			}

			if (Input.GetKey(KeyCode.LeftArrow))
			{
				Camera.main.transform.position += Vector3.left * 20 * Time.deltaTime;
			}

			if (Input.GetKey(KeyCode.UpArrow))
			{
				Camera.main.transform.position += Vector3.forward * 20 * Time.deltaTime;
			}

			if (Input.GetKey(KeyCode.DownArrow))
			{
				Camera.main.transform.position += Vector3.back * 20 * Time.deltaTime;
			}

			Camera.main.transform.LookAt(skipperCamera);
		}
		frame++;
	}

	IEnumerator loadJson()
	{
		string url = "http://game2.tracking.example/3DViewer/ServletTracking?raceId=8888e8e0-8f60-0132-9ae2-10b11c4ed8fd";
		WWW www = new WWW(url);
		yield return www;
		// Expects an array of objects, each with shortName, nationality and a tracking array whose
		// items carry a position string.
		json = JsonMapper.ToObject(www.text);

		for (int i = 0; i < json.Count; i++)
		{
			string position = json[i]["tracking"][0]["position"].ToString();

			float latitud = (float) (double.Parse(position.Split(';')[0], CultureInfo.InvariantCulture) % 1);
			// The spawn position rounds to three decimals while Update and the legs use the race's
			// origin, so these two offsets differ and boats lerp toward their tracked place after
			// the first frame.
			float latitudRounded = (float) Math.Round(latitud, 3);
			float longitud = (float) (double.Parse(position.Split(';')[1], CultureInfo.InvariantCulture) % 1);
			float longitudRounded = (float) Math.Round(longitud, 3);
			// The first boat's start defines the origin that Update and the mark markers share.
			if (i == 0)
			{
				latitudOrigen = (float) Math.Round(latitud, 1);
				longitudOrigen = (float) Math.Round(longitud, 1);
			}

			latitud = (latitud - latitudRounded) * sizeRatio;
			longitud = (longitud - longitudRounded) * sizeRatio;

			Debug.Log ("SK: " + latitud + ";" + longitud);
			Transform t = (Transform) Instantiate(skipper, new Vector3(longitud, 0, latitud), Quaternion.Euler(new Vector3(0, 180, 0)));
			skippers.Add(t);

			Transform tInfo = (Transform) Instantiate(infowindow, new Vector3(longitud, 10f, latitud), Quaternion.identity);
			GameObject goInfo = tInfo.gameObject;
			goInfo.GetComponent<GUIText>().text = json[i]["shortName"].ToString();
			// The flag texture is loaded from Resources under Images/, named by nationality.
			goInfo.GetComponent<GUITexture>().texture = (Texture2D) Resources.Load("Images/" + json[i]["nationality"].ToString());

			goInfo.GetComponent<infowindow>().target = t;
			infowindows.Add(goInfo);
		}
		// Needs at least two boats, since the second one is picked for the initial view.
		skipperCamera = skippers[1];
		Camera.main.transform.parent = skipperCamera;
		Camera.main.transform.localPosition = new Vector3(150, 55, -55);

		string url2 = "http://game2.tracking.example/3DViewer/ServletLegs?raceId=8888e8e0-8f60-0132-9ae2-10b11c4ed8fd";
		WWW www2 = new WWW(url2);
		yield return www2;
		json2 = JsonMapper.ToObject(www2.text);

		// An entry with an empty sentido gets two markers, one for its start point and one for its
		// end point; any other entry gets only a start marker. Because of this, legs is not
		// index-aligned with json2.
		for (int i = 0; i < json2.Count; i++)
		{
			string sentido = json2[i]["sentido"].ToString();

			if (sentido.Equals(string.Empty))
			{
				string positionInicio = json2[i]["posicionExtremoInicio"].ToString();
				float latitudInicio = (float) (double.Parse(positionInicio.Split(';')[0], CultureInfo.InvariantCulture) % 1);
				float longitudInicio = (float) (double.Parse(positionInicio.Split(';')[1], CultureInfo.InvariantCulture) % 1);

				latitudInicio = (latitudInicio - latitudOrigen) * sizeRatio;
				longitudInicio = (longitudInicio - longitudOrigen) * sizeRatio;

				Transform tInicio = (Transform) Instantiate(leg, new Vector3(longitudInicio, 0, latitudInicio), Quaternion.identity);
				Debug.Log ("LG: " + latitudInicio + ";" + longitudInicio);

				tInicio.position = new Vector3(longitudInicio, 0, latitudInicio);

				legs.Add(tInicio);

				string positionFin = json2[i]["posicionExtremoFin"].ToString();
				float latitudFin = (float) (double.Parse(positionFin.Split(';')[0], CultureInfo.InvariantCulture) % 1);
				
				float longitudFin = (float) (double.Parse(positionFin.Split(';')[1], CultureInfo.InvariantCulture) % 1);

				latitudFin = (latitudFin - latitudOrigen) * sizeRatio;
				longitudFin = (longitudFin - longitudOrigen) * sizeRatio;

				Transform tFin = (Transform) Instantiate(leg, new Vector3(longitudFin, 0, latitudFin), Quaternion.identity);
				Debug.Log ("LG: " + latitudFin + ";" + longitudFin);
				
				tFin.position = new Vector3(longitudFin, 0, latitudFin);
				legs.Add(tFin);
			}
			else
			{
				string positionInicio = json2[i]["posicionExtremoInicio"].ToString();
				float latitudInicio = (float) (double.Parse(positionInicio.Split(';')[0], CultureInfo.InvariantCulture) % 1);
				
				float longitudInicio = (float) (double.Parse(positionInicio.Split(';')[1], CultureInfo.InvariantCulture) % 1);

				latitudInicio = (latitudInicio - latitudOrigen) * sizeRatio;
				longitudInicio = (longitudInicio - longitudOrigen) * sizeRatio;

				Transform tInicio = (Transform) Instantiate(leg, new Vector3(longitudInicio, 0, latitudInicio), Quaternion.identity);
				Debug.Log ("LG: " + latitudInicio + ";" + longitudInicio);
				
				tInicio.position = new Vector3(longitudInicio, 0, latitudInicio);
				legs.Add(tInicio);
			}
		}
		// Set only after both requests have been parsed and all objects spawned, so Update and
		// OnGUI never read half-filled lists.
		loaded = true;
	}

	/// <summary>
	/// Spherical law of cosines with arguments in degrees. Degrees of arc times 60 times 1.1515
	/// gives statute miles; 'K' converts that to kilometres, 'N' to nautical miles, and any other
	/// unit returns miles. For example, one degree of latitude at the same longitude gives 69.09
	/// miles, times 0.8684 ≈ 60.0 nautical miles.
	/// </summary>
	double distance(double lat1, double lon1, double lat2, double lon2, char unit) {
		double theta = lon1 - lon2;
		double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
		// Identical points can push dist slightly above 1 through rounding, so it is capped at 1
		// before Acos.
		dist = Math.Acos(Math.Min(dist, 1));
		dist = rad2deg(dist);
		dist = dist * 60 * 1.1515;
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
}
