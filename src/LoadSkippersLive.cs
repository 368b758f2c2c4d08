/*
 * Shows a live sailing race in a Unity scene. loadJson downloads a boat list and a mark list as
 * JSON, creates a boat object with a label for each boat and one or two mark objects for each
 * mark, then opens a WebSocket and reads position messages. updateSkipper and updateLeg turn each
 * message into a target position relative to one shared origin. Each frame, Update eases every
 * boat and mark toward its target and sets each boat's spinnaker from its angle to the wind. OnGUI
 * starts the loading once, then draws buttons for the camera view, skybox and followed boat, and
 * the camera is parented to the followed boat.
 */
using WebSocketSharp;
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Net.Sockets;

public class LoadSkippersLive : MonoBehaviour
{

    public Texture2D redTexture;
    public bool onboard;
    public Material sunnySkybox;
    public Material cloudySkybox;
    public Material sunsetSkybox;
    float secUpdate = .3f;
    private float escora;
    private float twa;
    /// <summary>
    /// Wind direction in degrees; loadJson turns it into wdq once the lists are loaded.
    /// </summary>
    public int wd = 330;
    public Quaternion wdq;
    private bool spiup;
    /// <summary>
    /// One flag per boat in json order, sized when the boat list arrives; a click clears all flags
    /// and then sets the chosen one.
    /// </summary>
    private bool[] viewBoats;
    /// <summary>
    /// Flags for the Boat, Helicopter and On Board buttons. Helicopter starts selected, which
    /// matches the camera offset loadJson sets first.
    /// </summary>
    private bool[] viewStates = new bool[] { false, true, false };
    /// <summary>
    /// Flags for the Sunny, Cloudy and Sunset buttons; the sunny, cloudy and sunset fields record
    /// which skybox is set, so RenderSettings is only assigned when the choice changes.
    /// </summary>
    private bool[] skyboxStates = new bool[] { true, false, false };
    private bool cloudy;
    private bool sunset;
    private bool sunny = true;
    private string racetime;
    public Font f;
    public Transform skipper;
    public Transform leg;
    public Transform infowindow;
    public Transform infowindowLeg;
    private int index = 1;
    /// <summary>
    /// Boats keyed by their skipperInshoreTT value; newPositions uses the same keys, and loadJson
    /// fills both before Update reads them.
    /// </summary>
    private Dictionary<string, Transform> skippers = new Dictionary<string, Transform>();
    /// <summary>
    /// Mark objects keyed "&lt;idBalizaInshoreTT&gt;-0" or "-1"; newPositionsLegs holds their
    /// targets under the same keys.
    /// </summary>
    private Dictionary<string, Transform> legs = new Dictionary<string, Transform>();
    private Dictionary<string, Vector3> newPositions = new Dictionary<string, Vector3>();
    private Dictionary<string, Vector3> newPositionsLegs = new Dictionary<string, Vector3>();
    private List<GameObject> infowindows = new List<GameObject>();
    private List<GameObject> infowindowsLegs = new List<GameObject>();
    /// <summary>
    /// AudioSources on the main camera, fetched on the first Update. Indices 0 and 1 play for the
    /// Boat and On Board views and index 2 plays for Helicopter, so at least three are needed.
    /// </summary>
    AudioSource[] sounds;
    JsonData json;
    JsonData json2;
    public bool loaded;
    private int frame;
    private Vector3 camPosition;
    private Vector3 prevLoc;
    private Vector3 curLoc;
    public Transform skipperCamera;
    private bool firstCamera;
    private bool playingBoat;
    private bool playingHelicopter = true;
    private bool playingOnboard;
    public float acel = 1;
    int sizeRatio = 90000;
    // The origin of every boat and mark: the first position received, rounded to one decimal.
    float xzero = float.NaN;
    float yzero = float.NaN;
    float kRadiusOfEarth = 6000;
    bool firstTime = true;
    /// <summary>
    /// Created at the end of loadJson right after loaded is set, with no yield between, so the EXIT
    /// button, which only shows once loaded, always finds it.
    /// </summary>
    private WebSocket w;


    void Start ()
    {

        // Scales the 1200 x 700 virtual layout used by every GUI Rect to the real screen; on a
        // 2400 x 1400 screen both factors are 2.
        matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (Screen.width / virtualWidth, Screen.height / virtualHeight, 1));

        // Update reads the joystick from this pad layout.
        TouchInputManager.RenderLayout (LayoutID.PAD);
        TouchInputManager.PassInputToLayout (LayoutID.PAD);


    }

    private Matrix4x4 matrix;
    private float virtualWidth = 1200f;
    private float virtualHeight = 700f;

    void OnGUI ()
    {
        GUI.matrix = matrix;
        GUI.skin.button.font = f;
        GUI.skin.button.fontSize = 20;

        // OnGUI can run several times per frame, so the loading flag makes sure loadJson is
        // started only once.
        if (!loading) {
            StartCoroutine ("loadJson");
            loading = true;

        } 

        // A button used as a label while the lists load.
        if (!loaded) {
            GUILayout.BeginArea (new Rect (475, 300, 200, 30));

            GUILayout.BeginHorizontal ();
            GUILayout.Button ("Loading...");
            GUILayout.EndHorizontal ();
            GUILayout.EndArea ();
        }

        if (loaded) {

            GUILayout.BeginArea (new Rect (500, 10, 200, 100));
            GUILayout.BeginHorizontal ();
            if (GUILayout.Button ("EXIT")) {
                Application.LoadLevel ("Menu");
                w.Close ();
            }
            GUILayout.EndHorizontal ();
            GUILayout.EndArea ();

            //MANUAL CAMERA
            GUILayout.BeginArea (new Rect (990, 10, 200, 100));
            GUILayout.BeginHorizontal ();
            if (viewStates [0])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            // Toggle returns the new state. When it is on, the other two flags are cleared, so the
            // three act as one choice. The playing flags make the camera move and the sound switch
            // happen only on the change, not on every OnGUI pass. Clicking the active button turns
            // it off, leaving no view selected while the camera stays where it is.
            viewStates [0] = GUILayout.Toggle (viewStates [0], "Boat", "button");
            if (viewStates [0]) {
                if (!playingBoat) {
                    Camera.main.transform.parent = skipperCamera;
                    Camera.main.transform.localPosition = new Vector3 (-30, 10, 20);
                    sounds [0].Play ();
                    sounds [1].Play ();
                    sounds [2].Stop ();
                }
                onboard = false;
                viewStates [1] = false;
                viewStates [2] = false;
                playingBoat = true;
                playingHelicopter = false;
                playingOnboard = false;
            }

            GUILayout.EndHorizontal ();
            GUILayout.BeginHorizontal ();
            if (viewStates [1])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            viewStates [1] = GUILayout.Toggle (viewStates [1], "Helicopter", "button");
            if (viewStates [1]) {
                if (!playingHelicopter) {
                    Camera.main.transform.parent = skipperCamera;
                    Camera.main.transform.localPosition = new Vector3 (150, 55, -55);
                    sounds [0].Stop ();
                    sounds [1].Stop ();
                    sounds [2].Play ();
                }
                onboard = false;
                viewStates [0] = false;
                viewStates [2] = false;
                playingBoat = false;
                playingHelicopter = true;
                playingOnboard = false;
            }

            GUILayout.EndHorizontal ();
            GUILayout.BeginHorizontal ();
            if (viewStates [2])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            // Unlike the other two views, this one also resets the camera's local rotation, so the
            // view starts aligned with the boat.
            viewStates [2] = GUILayout.Toggle (viewStates [2], "On Board", "button");
            if (viewStates [2]) {
                if (!playingOnboard) {
                    Camera.main.transform.parent = skipperCamera;
                    Camera.main.transform.localPosition = new Vector3 (0, 2, -5);
                    Camera.main.transform.localRotation = Quaternion.identity;
                    onboard = true;
                    sounds [0].Play ();
                    sounds [1].Play ();
                    sounds [2].Stop ();
                }
                viewStates [0] = false;
                viewStates [1] = false;
                playingBoat = false;
                playingHelicopter = false;
                playingOnboard = true;
            }
            GUILayout.EndHorizontal ();
            GUILayout.EndArea ();
            // SKYBOXES
            GUILayout.BeginArea (new Rect (990, 150, 200, 100));
            GUILayout.BeginHorizontal ();
            if (skyboxStates [0])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            // The skybox buttons work like the view buttons above: one choice at a time, with
            // RenderSettings.skybox assigned only when the choice changes.
            skyboxStates [0] = GUILayout.Toggle (skyboxStates [0], "Sunny", "button");
            if (skyboxStates [0]) {
                if (!sunny)
                    RenderSettings.skybox = sunnySkybox;
                
                skyboxStates [1] = false;
                skyboxStates [2] = false;
                sunny = true;
                cloudy = false;
                sunset = false;
            }

            GUILayout.EndHorizontal ();
            GUILayout.BeginHorizontal ();
            if (skyboxStates [1])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            skyboxStates [1] = GUILayout.Toggle (skyboxStates [1], "Cloudy", "button");
            if (skyboxStates [1]) {
                if (!cloudy)
                    RenderSettings.skybox = cloudySkybox;
                
                skyboxStates [0] = false;
                skyboxStates [2] = false;
                sunny = false;
                cloudy = true;
                sunset = false;
            }
            GUILayout.EndHorizontal ();
            GUILayout.BeginHorizontal ();
            if (skyboxStates [2])
                GUI.backgroundColor = Color.green;
            else
                GUI.backgroundColor = Color.black;
            skyboxStates [2] = GUILayout.Toggle (skyboxStates [2], "Sunset", "button");
            if (skyboxStates [2]) {
                if (!sunset)
                    RenderSettings.skybox = sunsetSkybox;
                
                skyboxStates [0] = false;
                skyboxStates [1] = false;
                sunny = false;
                cloudy = false;
                sunset = true;
            }
            GUILayout.EndHorizontal ();
            GUILayout.EndArea ();

            // BOATS LIST
            GUILayout.BeginArea (new Rect (10, 10, 200, 300));

            // One button per boat in json order; viewBoats has the same length because both come
            // from the same list.
            for (int i = 0; i < json.Count; i++) {

                GUILayout.BeginHorizontal ();
                if (viewBoats [i])
                    GUI.backgroundColor = Color.green;
                else
                    GUI.backgroundColor = Color.black;
                viewBoats [i] = GUILayout.Toggle (viewBoats [i], json [i] ["shortName"].ToString (), "button");
                if (viewBoats [i]) {

                    for (int j = 0; j < json.Count; j++) {

                        viewBoats [j] = false;

                    }
                    viewBoats [i] = true;
                    // Setting the parent keeps the camera's world position, so the camera stays
                    // where it is and moves with the new boat from then on.
                    skipperCamera = skippers [json [i] ["skipperInshoreTT"].ToString ()];
                    Camera.main.transform.parent = skipperCamera;
                }
            
                GUILayout.EndHorizontal ();
            }
            GUILayout.EndArea ();
        }
    }

    void Update ()
    {
        
        Vector2 joyPad = TouchInputManager.GetJoystick (InputID.Joystick);


        // On the first frame every camera AudioSource is started and index 2 is stopped. loadJson
        // uses sounds after its download, so it relies on this having run first.
        if (first) {
            sounds = Camera.main.GetComponents<AudioSource> ();
            for (int i = 0; i < sounds.Length; i++) {
                sounds [i].Play ();
            }

            sounds [2].Stop ();


            first = false;
        }
        if (loaded) {
            // On the first loaded frame the sound switches to the Helicopter set, matching the
            // camera placement made by loadJson.
            if (firstTime) {
                sounds [0].Stop ();
                sounds [1].Stop ();

                sounds [2].Play ();
                firstTime = false;
            }


            foreach (KeyValuePair<string, Transform> entry in skippers) {


                Vector3 actPos = newPositions [entry.Key];

                // Lerp moves the boat by deltaTime of the remaining gap: at 60 fps about 1.7% per
                // frame, so it slows as it nears the target. Lerp clamps t to 1, so a frame longer
                // than a second snaps the boat onto the target.
                skippers [entry.Key].position = Vector3.Lerp (skippers [entry.Key].position, actPos, Time.deltaTime * (1f));

                // Turns the boat toward its remaining path at rate 1.5, a little faster than it
                // moves, so its heading follows the course.
                skippers [entry.Key].rotation = Quaternion.Lerp (skippers [entry.Key].rotation, Quaternion.LookRotation (actPos - skippers [entry.Key].position), Time.deltaTime * (1.5f));
                // Quaternion.Angle returns 0 to 180, so the upper bound below always holds and the
                // spinnaker is set whenever the angle exceeds 120 degrees.
                twa = Quaternion.Angle (wdq, skippers [entry.Key].rotation);
                if (twa > 120 && twa < 240) {
                    skippers [entry.Key].FindChild ("Model").FindChild ("Blue26").FindChild ("Spinaker").GetComponent<Animator> ().SetBool ("spi", true);  
                } else {
                    skippers [entry.Key].FindChild ("Model").FindChild ("Blue26").FindChild ("Spinaker").GetComponent<Animator> ().SetBool ("spi", false); 
                }
                // Overwritten for every boat, so after the loop it holds the value for the last
                // boat in the dictionary; at twa = 90 it gives about 25.9.
                escora = -0.0130858235f * twa * twa + (1.6714636f * twa) - 18.548056f;

            }

            // Marks use the same easing as the boats but are not turned.
            foreach (KeyValuePair<string, Transform> entry in legs) {

                Vector3 actPos = newPositionsLegs [entry.Key];

                legs [entry.Key].position = Vector3.Lerp (legs [entry.Key].position, actPos, Time.deltaTime * (1f));


            }
            // Runs after the loop above, so while the key is held it overrides the wind-angle
            // choice for the followed boat; after release, the next frame's loop sets it again.
            if (Input.GetKey ("b")) {
                skipperCamera.FindChild ("Model").FindChild ("Blue26").FindChild ("Spinaker").GetComponent<Animator> ().SetBool ("spi", false);  
            }

            if (Input.GetKey ("s")) {
                skipperCamera.FindChild ("Model").FindChild ("Blue26").FindChild ("Spinaker").GetComponent<Animator> ().SetBool ("spi", true);  
            }

            // Keys 1 to 3 set the same camera offsets and sounds as the Helicopter, Boat and On
            // Board buttons, but leave viewStates and the playing flags unchanged.
            if (Input.GetKeyDown ("1")) {
                Camera.main.transform.parent = skipperCamera;
                Camera.main.transform.localPosition = new Vector3 (150, 55, -55);
                sounds [0].Stop ();
                sounds [1].Stop ();
                sounds [2].Play ();
                onboard = false;
            }

            if (Input.GetKeyDown ("2")) {
                Camera.main.transform.parent = skipperCamera;
                Camera.main.transform.localPosition = new Vector3 (-30, 10, 20);
                sounds [0].Play ();
                sounds [1].Play ();
                sounds [2].Stop ();
                onboard = false;
            }

            if (Input.GetKeyDown ("3")) {
                Camera.main.transform.parent = skipperCamera;
                Camera.main.transform.localPosition = new Vector3 (0, 2, -5);
                Camera.main.transform.localRotation = Quaternion.identity;
                onboard = true;
                sounds [0].Play ();
                sounds [1].Play ();
                sounds [2].Stop ();
            }
            if (Input.GetKey ("m")) {
                // Grows by one for each frame the key is held; l lowers it only while it is above
                // zero, so it does not go below zero.
                acel += 1;
            }

            if (Input.GetKey ("l") && acel > 0) {
                acel -= 1;  
            }


            // On board, the stick and the arrow keys turn the camera about its own vertical axis
            // by up to 2 degrees per frame. In the other views they move it 20 units per second
            // along world axes, and LookAt keeps it aimed at the followed boat. Because the camera
            // is parented, the moved offset stays in place as the boat sails.
            if (onboard) {
                Camera.main.transform.Rotate (new Vector3 (0, joyPad.x * 2, 0));
                if (Input.GetKey (KeyCode.RightArrow)) {
                    Camera.main.transform.Rotate (0f, 2f, 0f);
                }
                if (Input.GetKey (KeyCode.LeftArrow)) {
                    Camera.main.transform.Rotate (0f, -2f, 0f);
                }
            } else {
                Camera.main.transform.position += Vector3.forward * 20 * Time.deltaTime * joyPad.y;
                Camera.main.transform.position += Vector3.right * 20 * Time.deltaTime * joyPad.x;
                if (Input.GetKey (KeyCode.RightArrow)) {
                    Camera.main.transform.position += Vector3.right * 20 * Time.deltaTime;
                }
                if (Input.GetKey (KeyCode.LeftArrow)) {
                    Camera.main.transform.position += Vector3.left * 20 * Time.deltaTime;
                }

                if (Input.GetKey (KeyCode.UpArrow)) {
                    Camera.main.transform.position += Vector3.forward * 20 * Time.deltaTime;
                }

                if (Input.GetKey (KeyCode.DownArrow)) {
                    Camera.main.transform.position += Vector3.back * 20 * Time.deltaTime;
                }
                Camera.main.transform.LookAt (skipperCamera);

            }
        }

        frame++;

    }




    bool first = true;
    private bool loading;


    /// <summary>
    /// Runs once as a coroutine: fetch boats and build them, fetch marks and build them, set
    /// loaded, then loop forever reading socket messages, one per frame, until the object is
    /// destroyed.
    /// </summary>
    IEnumerator loadJson ()
    {

        // The reply must be a JSON array whose entries have skipperInshoreTT, shortName and
        // nationality fields.
        string url = "http://localhost:8080/WebSocketServer/ServletSkippers?raceId=8888e8e0-8f60-0132-9ae2-10b11c4ed8fd";

        WWW www = new WWW (url);
        yield return www;

        json = JsonMapper.ToObject (www.text);

        viewBoats = new bool[json.Count];

        for (int i = 0; i < json.Count; i++) {
				
            // Each boat starts at the origin turned 180 degrees, with a zero target, so it stays
            // there until its first message.
            Transform t = Instantiate (skipper, new Vector3 (0, 0, 0), Quaternion.Euler (new Vector3 (0, 180, 0))) as Transform;
            skippers [json [i] ["skipperInshoreTT"].ToString ()] = t;
				
            newPositions [json [i] ["skipperInshoreTT"].ToString ()] = new Vector3 (0, 0, 0);

            Transform tInfo = Instantiate (infowindow, new Vector3 (0, 10, 0), Quaternion.identity) as Transform;
            GameObject goInfo = tInfo.gameObject;

            goInfo.GetComponent<GUIText> ().text = json [i] ["shortName"].ToString ();
            // The flag image is loaded from Resources under Images/<nationality>; if no such image
            // exists, Resources.Load returns null and the label has no texture.
            goInfo.GetComponent<GUITexture> ().texture = Resources.Load ("Images/" + json [i] ["nationality"].ToString ()) as Texture2D;
            goInfo.GetComponent<infowindow> ().target = t;
            infowindows.Add (goInfo);
            viewBoats [i] = false;

            // The second boat is followed. With fewer than two boats, skipperCamera keeps whatever
            // value it already had.
            if (i == 1) {
                skipperCamera = t;
            }

        }
        Camera.main.transform.parent = skipperCamera;
        Camera.main.transform.localPosition = new Vector3 (150, 55, -55);

        sounds [0].Stop ();
        sounds [1].Stop ();

        sounds [2].Play ();

        Camera.main.transform.LookAt (skipperCamera);
        onboard = false;
        // The boats list shows index 1 as selected, to match the followed boat, when there is one.
        if (json.Count > 1)
            viewBoats [1] = true;


        // The reply must be a JSON array whose entries have sentido, idBalizaInshoreTT, leg and
        // nombreBaliza fields.
        string url2 = "http://localhost:8080/WebSocketServer/ServletLegs?raceId=8888e8e0-8f60-0132-9ae2-10b11c4ed8fd";

        WWW www2 = new WWW (url2);
        yield return www2;

        json2 = JsonMapper.ToObject (www2.text);


        for (int i = 0; i < json2.Count; i++) {
            String sentido = json2 [i] ["sentido"].ToString ();

            // An empty sentido creates two objects for the entry, keyed "-0" and "-1", each with a
            // label; any other value creates only "-0". For id B7 the keys are "B7-0" and "B7-1".
            if (sentido.Equals (string.Empty)) {
                Transform tInicio = Instantiate (leg, new Vector3 (0, 0, 0), Quaternion.identity) as Transform;
                legs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 0] = tInicio;
                newPositionsLegs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 0] = new Vector3 (0, 0, 0);

                Transform tInfoLegInicio = Instantiate (infowindowLeg, new Vector3 (0, 3, 10), Quaternion.identity) as Transform;
                GameObject goInfoLegInicio = tInfoLegInicio.gameObject;
                tInfoLegInicio.position = new Vector3 (0f, 3f, 0f);
                goInfoLegInicio.GetComponent<GUIText> ().text = "LEG: " + json2 [i] ["leg"] + "\n" + json2 [i] ["nombreBaliza"];
                goInfoLegInicio.GetComponent<infowindow> ().target = tInicio;
                infowindowsLegs.Add (goInfoLegInicio);

                Transform tFin = Instantiate (leg, new Vector3 (0, 0, 0), Quaternion.identity) as Transform;
                legs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 1] = tFin;
                newPositionsLegs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 1] = new Vector3 (0, 0, 0);

                Transform tInfoLegFin = Instantiate (infowindowLeg, new Vector3 (0, 10, 0), Quaternion.identity) as Transform;
                GameObject goInfoLegFin = tInfoLegFin.gameObject;

                goInfoLegFin.GetComponent<GUIText> ().text = "LEG: " + json2 [i] ["leg"] + "\n" + json2 [i] ["nombreBaliza"];
                goInfoLegFin.GetComponent<infowindow> ().target = tFin;
                infowindowsLegs.Add (goInfoLegFin);

            } else {
                Transform tInicio = Instantiate (leg, new Vector3 (0, 0, 0), Quaternion.identity) as Transform;
                legs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 0] = tInicio;
                newPositionsLegs [json2 [i] ["idBalizaInshoreTT"].ToString () + "-" + 0] = new Vector3 (0, 0, 0);

                Transform tInfoLegInicio = Instantiate (infowindowLeg, new Vector3 (0, 10, 0), Quaternion.identity) as Transform;
                GameObject goInfoLegInicio = tInfoLegInicio.gameObject;

                goInfoLegInicio.GetComponent<GUIText> ().text = "LEG: " + json2 [i] ["leg"] + "\n" + json2 [i] ["nombreBaliza"];
                goInfoLegInicio.GetComponent<infowindow> ().target = tInicio;
                infowindowsLegs.Add (goInfoLegInicio);

            }

        }



        // From here on, OnGUI and Update use json, the dictionaries and sounds; positions only
        // change once socket messages arrive.
        loaded = true;
			
        // wd is in degrees; Mathf.Sin and Mathf.Cos take radians.
        wdq = Quaternion.LookRotation(new Vector3(Mathf.Sin(wd * Mathf.Deg2Rad), 5, Mathf.Cos(wd * Mathf.Deg2Rad)));


        w = new WebSocket (new Uri ("ws://localhost:8080/WebSocketServer/TestServlet"));
        // Waits for the connection coroutine to finish before polling.
        yield return StartCoroutine (w.Connect ());

        while (true) {
            var reply = w.RecvString ();
            // A null reply means nothing was received, and the loop waits for the next frame.
            if (reply != null) {

                Debug.Log ("Received: " + reply);
                // A message must have at least four '/'-separated fields. Field 1 "s" means a boat
                // and any other value a mark; field 2 is the key and field 3 is "x;y". For example
                // "a/s/K1/12.3852;4.5123" moves boat K1.
                string[] parameters = reply.Split ("/" [0]);
                if (parameters [1].Equals ("s")) {
                    updateSkipper (parameters);
                } else {
                    updateLeg (parameters);
                }
            }


            yield return 0;
        }

    }

    /// <summary>
    /// Spherical law of cosines. Math.Min keeps rounding above 1 from making Acos return NaN. The
    /// angle in degrees times 60 times 1.1515 gives statute miles; 'K' converts to kilometres and
    /// 'N' to nautical miles. One degree of longitude along the equator gives 69.09, 111.19 km or
    /// 60.0 nautical miles.
    /// </summary>
    double distance (double lat1, double lon1, double lat2, double lon2, char unit)
    {
        double theta = lon1 - lon2;
        double dist = Math.Sin (deg2rad (lat1)) * Math.Sin (deg2rad (lat2)) + Math.Cos (deg2rad (lat1)) * Math.Cos (deg2rad (lat2)) * Math.Cos (deg2rad (theta));
        dist = Math.Acos (Math.Min (dist, 1));
        dist = rad2deg (dist);
        dist = dist * 60 * 1.1515;
        if (unit == 'K') {
            dist = dist * 1.609344;
        } else if (unit == 'N') {
            dist = dist * 0.8684;
        }
        return (dist);
    }

    double deg2rad (double deg)
    {
        return (deg * Math.PI / 180.0);
    }

    double rad2deg (double rad)
    {
        return (rad / Math.PI * 180.0);
    }

    /// <summary>
    /// Builds a solid texture by filling width * height pixels with one colour; Apply uploads them
    /// to the texture.
    /// </summary>
    private Texture2D MakeTex (int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];
        for (int i = 0; i < pix.Length; ++i) {
            pix [i] = col;
        }
        Texture2D result = new Texture2D (width, height);
        result.SetPixels (pix);
        result.Apply ();
        return result;
    }

    /// <summary>
    /// Sets the target for boat parameters[2], which must match a skipperInshoreTT key for any boat
    /// to move. The numbers are parsed with the invariant culture, so the decimal mark must be '.'.
    /// </summary>
    private void updateSkipper (string[] parameters)
    {
        string wgs84xy = parameters [3];
        // Only the part after the whole degrees is kept, with its sign. The pair must be
        // separated by ';', or the indexing throws.
        float x = (float)(double.Parse (wgs84xy.Split(";"[0])[0], CultureInfo.InvariantCulture) % 1);
        // The first position rounded to one decimal is the origin. For example, x = 0.3852 with
        // xzero = 0.4 leaves -0.0148, and times 90000 that is -1332 units.
        if (float.IsNaN (xzero))
            xzero = (float)Math.Round (x, 1);
        // The origin is shared with updateLeg, so whichever boat or mark message arrives first
        // sets it for both.
        float y = (float)(double.Parse (wgs84xy.Split(";"[0])[1], CultureInfo.InvariantCulture) % 1);
        if (float.IsNaN (yzero))
            yzero = (float)Math.Round (y, 1);

        float XRemain = (x-xzero) * sizeRatio;
        float YRemain = (y-yzero) * sizeRatio;
        // The first coordinate becomes scene z and the second becomes scene x, with height fixed
        // at 0.
        newPositions[parameters[2]] = new Vector3(YRemain, 0, XRemain);

    }

    /// <summary>
    /// Same conversion as updateSkipper, but writes mark targets; parameters[2] must have the
    /// "&lt;id&gt;-0" or "&lt;id&gt;-1" form for a mark to move.
    /// </summary>
    private void updateLeg (string[] parameters)
    {
        string wgs84xy = parameters [3];
        float x = (float)(double.Parse (wgs84xy.Split(";"[0])[0], CultureInfo.InvariantCulture) % 1);
        if (float.IsNaN (xzero))
            xzero = (float)Math.Round (x, 1);
        float y = (float)(double.Parse (wgs84xy.Split(";"[0])[1], CultureInfo.InvariantCulture) % 1);
        if (float.IsNaN (yzero))
            yzero = (float)Math.Round (y, 1);

        float XRemain = (x-xzero) * sizeRatio;
        float YRemain = (y-yzero) * sizeRatio;
        newPositionsLegs[parameters[2]] = new Vector3(YRemain, 0, XRemain);

    }
}
