using UnityEngine;

// The arcade game's main script; of it this project needs only the flag of the ranking window,
// which the ranking windows' CLOSE clears.
public class LoadSkippersGameArcadeBeta : MonoBehaviour {
	public bool showGlobalRankingWindow;
}
