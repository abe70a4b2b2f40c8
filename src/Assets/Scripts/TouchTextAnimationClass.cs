using UnityEngine;

public class TouchTextAnimationClass : MonoBehaviour {

    // Use this for initialization
	void Start () {
		// Blinks between the current alpha and 0, 1.2s per cycle, until the object is destroyed.
		iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", 0.6f, "looptype", "pingpong"));
	}
}
