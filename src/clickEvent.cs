using UnityEngine;

// An event marker of the events map: LoadEvents fills in its event; its name is the object's.
public class clickEvent : MonoBehaviour {
	public string eventId;
	public string country;
	public string description;
}
