/*
 * Drives a globe view and its on-screen controls: dragging with the left mouse button spins the
 * ground object, the scroll wheel moves it toward or away from the camera, and IMGUI buttons
 * switch between an ocean camera with a sunny skybox and a world camera with a space skybox. Start
 * gathers the scene objects, builds a LineRenderer sized to a fixed list of "lat;lon" strings, and
 * chooses between a scaled GUI matrix and pixel offsets for a 1200x700 layout. The first Update
 * places the route points through convertPosition, and zoom places them again after each move. On
 * WebGL a JavaScript callback to setBrowser can flag Chrome, which moves scroll handling from
 * OnGUI into Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using System.Globalization;

public class SubCamera : MonoBehaviour {
	private float mouseXAmount;
	private float mouseYAmount;
	private Matrix4x4 matrix;
	/// <summary>
	/// Extra pixels beyond the 1200x700 layout, added to GUI area positions; zero when the GUI
	/// matrix scales instead.
	/// </summary>
	private float screenWidth;
	private float screenHeight;
	private float raceTime;

	/// <summary>
	/// Becomes "chrome" only through setBrowser; while empty, scroll zoom is handled in OnGUI.
	/// </summary>
	private string browser = string.Empty;
	private string niceTime;
	private bool playingBoat = false;
	private bool playingFleet = false;
	private Vector2 scrollPosition;
	public Font f;
	private GameObject cWorld, cOcean, oceanGrid;
	public Material sunnySkybox;
	public Material spaceSkybox;

	private Camera c;
	private GameObject ground;
	private GameObject origin;

	public Transform circleLeg;
	LineRenderer line;
	private Transform LineInicio;

	bool playingTOP5 = true;

	/// <summary>
	/// Route points as "latitude;longitude" with dot decimals; the line's vertex count is taken
	/// from this list in Start, so entries added later would index past it.
	/// </summary>
	List<string> tracking = new List<string>();

	/// <summary>
	/// Makes Update place the route points and align the line only once.
	/// </summary>
	private bool first = true;

	/// <summary>
	/// Receives the result of the browser's user-agent indexOf check, where -1 means "chrome" was
	/// not found, so any index from 0 up selects the Chrome path.
	/// </summary>
	public void setBrowser(int chrome){
		if (chrome > -1)
		{
			browser = "chrome";
		}
	}

	// Use this for initialization
	void Start () {
		float refX = 1200, refY = 700;

		c = GameObject.Find("CameraWorld").GetComponent<Camera>();
		ground = GameObject.Find("Ground");
		cWorld = GameObject.Find("CameraWorld");
		cOcean = GameObject.Find("CameraOcean");
		oceanGrid = GameObject.Find("Ocean Grid");

		origin = GameObject.FindWithTag ("Origin");

		tracking.Add ("43.37;-3.05");
		tracking.Add ("43.81;-5.27");
		tracking.Add ("43.83;-8.12");
		tracking.Add ("43.29;-9.64");
		tracking.Add ("38.58;-10.81");
		tracking.Add ("34.16;-12.08");
		tracking.Add ("28.09;-14.91");
		tracking.Add ("23.44;-18.58");
		tracking.Add ("23.78;-27.93");
		tracking.Add ("23.4;-41.66");
		tracking.Add ("21.37;-59.32");
		tracking.Add ("22.26;-67.58");
		tracking.Add ("24.60;-74.00");
		tracking.Add ("25.8;-76.57");
		tracking.Add ("25.42;-77.72");
		tracking.Add ("25.73;-80.13");

		LineInicio = Instantiate (circleLeg, ground.transform.position, Quaternion.identity) as Transform;
		line = LineInicio.GetComponent<LineRenderer>();
		line.SetVertexCount(tracking.Count);
		line.useWorldSpace = false; 
		// With world space off and this parent, the points set later are read in the same space
		// convertPosition works in.
		line.transform.parent = origin.transform.parent;

		transform.localScale = new Vector3( (Screen.width/refX), (Screen.height/refY), 1);

		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			// The page calls setBrowser back on this object by name; on other platforms browser
			// stays empty.
			Application.ExternalEval (
			  "try{SendMessage('"+name+"', 'setBrowser', navigator.userAgent.toLowerCase().indexOf('chrome'));}catch(e){alert(e)}");
		}

		// Narrow or mobile screens scale the whole GUI; wider ones keep pixel size and shift areas
		// instead, e.g. a 1600x900 screen gives screenWidth 400.
		if(Screen.width < refX || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, new Vector3((Screen.width/refX), (Screen.height/refY), 1));
			screenWidth = 0;
			screenHeight = 0;
		}else{
			matrix = Matrix4x4.TRS(new Vector3(0,0,0), Quaternion.identity, new Vector3(1, 1, 1));
			screenWidth = Screen.width - refX;
			screenHeight = Screen.height - refY;
		}	
	}

	float deg2rad(float deg){
		return deg * Mathf.PI / 180f;
	}

	public Vector3 convertPosition(string position){

		// Expects exactly "lat;lon"; a string without ';' or with a bad number throws here.
		float lat = float.Parse (position.Split(new char[] {';'})[0], CultureInfo.InvariantCulture);
		float longi = float.Parse (position.Split(new char[] {';'})[1], CultureInfo.InvariantCulture);


		// Longitude drives the X angle and latitude the Y angle, turning origin's position in its
		// parent, the space of the line's points, onto the globe.
		Quaternion currentRotation = Quaternion.Euler(longi, lat, 0);
		Vector3 newPos = currentRotation * origin.transform.localPosition;
		return newPos;
	}
		
	void OnGUI(){
		// Chrome scrolling is handled in Update through the scroll axis, so it is skipped here.
		if(!browser.Equals("chrome")){
			if(Event.current.type == EventType.ScrollWheel){
				zoom(Event.current.delta);
			}
		}

		GUI.matrix = matrix;
		GUI.skin.button.font = this.f;
		GUI.skin.button.fontSize = 16;

		// Race stats
		GUILayout.BeginArea(new Rect (440 + screenWidth/2, 10, 300, 200));
		GUILayout.BeginHorizontal ();
		if (GUILayout.Button ("EXIT")) {
			Application.LoadLevel ("Menu");
		}

		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
			// Time format: 00:00
			int partEntera = 0;
			int partDecimal = 0;
			// A negative time counts down. Ceil rounds the minutes toward zero, so -75 s gives -1
			// and 15, shown as "-01:15", -30 s gives "-00:30" and 75 s gives "01:15".
			if(raceTime >= 0){
				partEntera = Mathf.FloorToInt (raceTime / 60);
				partDecimal = Mathf.FloorToInt (raceTime - (partEntera * 60));
			}else{
				partEntera = Mathf.CeilToInt (raceTime / 60);
				// Fractional seconds round up while counting down, so -75.3 s shows "-01:16".
				partDecimal = Mathf.CeilToInt (-raceTime + (partEntera * 60));
			}

			niceTime = string.Format("{0}{1:00}:{2:00}", raceTime < 0 ? "-" : "", Math.Abs(partEntera), partDecimal);

			GUILayout.Button ("RACE TIME: " + niceTime);
		GUILayout.EndHorizontal ();

		GUILayout.EndArea ();

		// The full extra width keeps these buttons 10 px from the right edge, e.g. 990 + 400 + 200
		// = 1590 on a 1600-wide screen.
		GUILayout.BeginArea (new Rect (990 + screenWidth, 10, 200, 250));
		GUILayout.BeginHorizontal ();
		if (playingBoat) {
			GUI.backgroundColor = Color.green;
		} else {
			GUI.backgroundColor = Color.black;
		}
		// Each toggle acts as a radio button: the one turned on clears the other flags before the
		// later toggles are drawn, while clicking the selected one only clears its own flag and
		// leaves cameras and skybox as they were.
		if (playingBoat = GUILayout.Toggle (playingBoat, "BOAT", "button")) {
			cWorld.SetActive (false);
			cOcean.SetActive (true);
			oceanGrid.SetActive (true);
			RenderSettings.skybox = sunnySkybox;
			playingBoat = true;
			playingFleet = false;
			playingTOP5 = false;
		}
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		if (playingTOP5) {
			GUI.backgroundColor = Color.green;
		} else {
			GUI.backgroundColor = Color.black;
		}
		if (playingTOP5 = GUILayout.Toggle (playingTOP5, "TOP5", "button")) {
			cWorld.SetActive (true);
			cOcean.SetActive (false);
			oceanGrid.SetActive (false);
			RenderSettings.skybox = spaceSkybox;
			playingBoat = false;
			playingFleet = false;
			playingTOP5 = true;
		}
		GUILayout.EndHorizontal ();

		GUILayout.BeginHorizontal ();
		if (playingFleet) {
			GUI.backgroundColor = Color.green;
		} else {
			GUI.backgroundColor = Color.black;
		}
		if (playingFleet = GUILayout.Toggle (playingFleet, "FLEET", "button")) {
			cWorld.SetActive (true);
			cOcean.SetActive (false);
			oceanGrid.SetActive (false);
			RenderSettings.skybox = spaceSkybox;
			playingBoat = false;
			playingFleet = true;
			playingTOP5 = false;
		}
		GUILayout.EndHorizontal ();
		GUILayout.EndArea ();

		GUI.skin.button.fontSize = 16;
		GUIStyle wrapStyle = new GUIStyle (GUI.skin.button);
		wrapStyle.wordWrap = true;

		// Only the column header row is drawn inside this scroll view.
		GUILayout.BeginArea (new Rect (10, 10, 420, 350));
		scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.Width (417), GUILayout.Height (280));
		GUILayout.BeginHorizontal ();
		GUI.backgroundColor = Color.blue;
		GUILayout.Button ("#", GUILayout.Width (50));
		GUILayout.Button("BOAT", GUILayout.Width (150));
		GUILayout.Button("DIST.", GUILayout.Width (85));
		GUILayout.Button("BS", GUILayout.Width (95));
		GUI.backgroundColor = Color.black;
		GUILayout.EndHorizontal ();
		GUILayout.EndScrollView ();
		GUILayout.EndArea ();
	}

	// Update is called once per frame
	void Update () {
		if(first){
			// The globe is set back to no rotation before the points are placed and the line is
			// aligned to it.
			ground.transform.rotation = Quaternion.Euler(0,0,0);
			for (int x = 0; x < tracking.Count; x++) {
				line.SetPosition(x, convertPosition (tracking[x]));
			}
			first = false;
			LineInicio.position = ground.transform.position;
			LineInicio.rotation = ground.transform.rotation;
		}
        if (Input.GetMouseButton(0))
        {
            mouseXAmount = -Input.GetAxis("Mouse X") * 2;
            mouseYAmount = Input.GetAxis("Mouse Y") * 2;

			// Vertical mouse motion tilts around the local X axis and horizontal motion, inverted,
			// turns around local Y, at twice the axis value.
			ground.transform.Rotate(mouseYAmount, mouseXAmount, 0 );
        }

		if (browser.Equals("chrome")) {
				// A negative scroll value gives MoveTowards a negative step, which moves the
				// camera away from the ground.
				Camera.main.transform.position = Vector3.MoveTowards(c.transform.position, ground.transform.position, Input.GetAxis("Mouse ScrollWheel") * 5 * Time.deltaTime);
		}
	}

	public static void FromMatrix4x4(Transform transform, Matrix4x4 matrix)
	{
		transform.localScale = GetScale(matrix);
		transform.rotation = GetRotation(matrix);
		transform.position = GetPosition(matrix);
	}


	public static Quaternion GetRotation(Matrix4x4 m) {
		Quaternion q;
		q = new Quaternion();
		// Reads a unit quaternion from the diagonal of a pure rotation matrix; scale in the matrix
		// would skew the values. Max(0, …) keeps rounding error from giving a negative square
		// root, and w is never negative.
		q.w = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
		q.x = Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
		q.y = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
		q.z = Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
		// Each vector part takes its sign from the matching off-diagonal difference; a zero part
		// stays zero because Sign(0) is 1. For the identity matrix this yields w 1 and x, y, z 0.
		q.x *= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
		q.y *= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
		q.z *= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
		return q;
	}

	public static Vector3 GetPosition(Matrix4x4 matrix)
	{
		// The translation sits in the fourth column.
		var x = matrix.m03;
		var y = matrix.m13;
		var z = matrix.m23;

		return new Vector3(x, y, z);
	}

	public static Vector3 GetScale(Matrix4x4 m)
	{
		// Length of each column of the upper 3x3.
		var x = Mathf.Sqrt(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20);
		var y = Mathf.Sqrt(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21);
		var z = Mathf.Sqrt(m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22);

		return new Vector3(x, y, z);
	}

	public void zoom(Vector2 delta) {

		float zoom;
		// Scrolling with positive delta.y moves the ground toward the camera and negative moves it
		// away, by the delta's length times 50 per second.
		if(delta.y < 0){
			zoom = -delta.magnitude;
		}else{
			zoom = delta.magnitude;
		}
			ground.transform.position = Vector3.MoveTowards(ground.transform.position, c.transform.position, zoom * 50 * Time.deltaTime);
			// The points are in the globe's own space, so they stay on it as it moves.
			for (int x = 0; x < tracking.Count; x++) {
				line.SetPosition(x, convertPosition (tracking[x]));
			}
	}
}
