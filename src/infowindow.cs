using UnityEngine;

// The label of a boat or a mark: each frame it stands where the main camera sees its target.
public class infowindow : MonoBehaviour {
	public Transform target;

	void Update () {
		transform.position = Camera.main.WorldToViewportPoint(target.position);
	}
}
