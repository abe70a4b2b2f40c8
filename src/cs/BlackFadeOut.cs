/*
 * Tweens this object in from transparent over two seconds, then sends EndBlackFadeOut to the
 * caller.
 */
using UnityEngine;

public class BlackFadeOut : MonoBehaviour {
	
    public void StartBlackFadeOut(GameObject caller)
    {
    	iTween.ColorFrom(gameObject, iTween.Hash("a", 0, "time", 2, "easetype", iTween.EaseType.linear, "oncomplete", "EndBlackFadeOut", "oncompleteparams", gameObject, "oncompletetarget", caller));
    }
	
}
