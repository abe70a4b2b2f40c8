/*
 * Spins the LoadCardRotation child 3 degrees about Y every frame, so its speed follows the frame
 * rate.
 */
using UnityEngine;

public class LoadingAnimationClass : MonoBehaviour {

  private const int ROTATE_Y = 3;
  private Transform load_card_tf;

  void Start () {
    this.load_card_tf = transform.Find( "LoadCardRotation" ).gameObject.transform;
  }
	void Update () {
    this.load_card_tf.Rotate( 0, ROTATE_Y, 0 );
	}
}
