/*
 * Plays a staged "new record" banner built from child objects. Init counts the children named
 * "Star" and "Typo", records where each "Typo" letter sits, and hides everything. StartAnimation
 * then chains iTween callbacks: a wait, the frame rising and fading in, the letters flying to
 * their places, a shake, and a final pause that sets IsDoneAnimation and starts the two "Housha"
 * animations. Callers poll IsAnimationStart and IsDoneAnimation to follow the sequence.
 */
using UnityEngine;

/// <summary>
/// NEW RECORD(X)イベント記録更新 画像
/// </summary>
public class EventNewRecordImage : MonoBehaviour
{
	GameObject[]
		typo_children;
	
	Vector3[]
		typo_pos;
	
	int
		typo_count,
		star_count;

	Animation
		housha1,
		housha2;
	
	/// <summary>
	/// Start points for the letters in order; five entries, so at most five Typo children can be
	/// animated.
	/// </summary>
	Vector3[] animation_start_pos = new Vector3[]{
		new Vector3(-0.5f, 0.5f, -15), new Vector3(0.5f, 0.5f, -15), new Vector3(-1.1f, 1.1f, -15), new Vector3(0f, 1.1f, -15), new Vector3(1.1f, 1.1f, -15)
	};
	
	public bool IsAnimationStart { get; set; }
	public bool IsDoneAnimation { get; set; }
	
	public void Init ()
	{
		this.typo_count = 0;
		this.star_count = 0;
		
		// A name containing both words counts as a Star only, since that check comes first.
		for (int i = 0; i < transform.childCount; i++) {
			string child_name = transform.GetChild (i).gameObject.name;

			if (child_name.Contains ("Star")) {
				this.star_count++;

			} else if (child_name.Contains ("Typo")) {
				this.typo_count++;
			}
		}

        //基本表示に使うのでサイズは＝allchildren
        this.typo_children = new GameObject[transform.childCount];
		this.typo_pos = new Vector3[this.typo_children.Length];

		// Expects children named "Typo1" to "TypoN"; only the first typo_count entries are filled.
		for (int i = 0; i < this.typo_count; i++) {
			this.typo_children [i] = transform.FindChild("Typo" + (i+1)).gameObject;
			this.typo_pos [i] = this.typo_children [i].transform.position;
		}
		
		housha1 = transform.FindChild("Housha1").animation;
		housha2 = transform.FindChild("Housha2").animation;

		this.SetVisible (false);
	}
	
	public void SetVisible (bool is_visible)
	{
		this.renderer.enabled = is_visible;
		SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer renderer in renderers) {
			renderer.enabled = is_visible;
		}
	}
	
	/// <summary>
	/// IsAnimationStart is set at once, not when the banner first appears after the delay.
	/// </summary>
	public void StartAnimation (float delay)
	{
		this.Wait (delay);
		this.IsAnimationStart = true;
	}
	
	/// <summary>
	/// Shows and plays every child Animation whose name contains "Star".
	/// </summary>
	void StartKirakira ()
	{
		Animation[] childs = GetComponentsInChildren<Animation>();

		foreach(Animation child in childs){
			if (!child.name.Contains("Star")) continue;
			child.renderer.enabled = true;
			child.Play();
		}
	}
	
	void StartHousha ()
	{
		this.housha1.renderer.enabled = true;
		this.housha1.Play();

		this.housha2.renderer.enabled = true;
		this.housha2.Play();
	}

	/// <summary>
	/// A zero-distance MoveBy used only as a timer of `delay` seconds before MoveFrame.
	/// </summary>
	void Wait (float delay)
	{
		iTween.MoveBy (this.gameObject, iTween.Hash (
			"y", 0,
			"time", delay,
			"oncomplete", "MoveFrame",
			"oncompletetarget", this.gameObject
		));
	}
	
	void MoveFrame ()
	{
		this.renderer.enabled = true;
		
		this.StartKirakira();
		iTween.FadeFrom (this.gameObject, iTween.Hash (
			"alpha", 0,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear
		));
		
		// MoveFrom makes the frame rise to its place from 1 unit lower.
		iTween.MoveFrom (this.gameObject, iTween.Hash (
			"y", this.gameObject.transform.position.y - 1.0f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "MoveChildren",
			"oncompletetarget", this.gameObject
		));
	}
	
	void MoveChildren ()
	{
		// Letters 0 and 1 start at once; from index 2 the delay is i*0.2+0.5, so letters 2, 3 and
		// 4 start at 0.9, 1.1 and 1.3 s.
		for (int i = 0; i < this.typo_count; i++) {
			this.typo_children [i].transform.position = animation_start_pos[i];
			this.typo_children [i].renderer.enabled = true;
			
			float delay;
			if (i <= 1) {
				delay = 0;
			} else {
				delay = ( i * 0.2f ) + 0.5f;
			}
			
			iTween.MoveTo (this.typo_children [i], iTween.Hash (
				"position", typo_pos [i],
				"time", 0.5f,
				"delay", delay,
				"easetype", iTween.EaseType.easeInCubic,
				"oncomplete", "Shake",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", this.typo_children [i]
			));
		}
	}
	
	void Shake (GameObject obj)
	{
		// Only the letter whose name contains the letter count (for five letters, "Typo5") gets
		// the small shake and chains on toward the end; the others get a larger shake alone.
		if (obj.name.Contains(this.typo_count.ToString ())) {
			iTween.ShakePosition (obj, iTween.Hash (
				"x", 0.05f,
				"y", 0.05f,
				"z", 0.05f,
				"time", 0.1f,
				"delay", 0.03f,
				"oncomplete", "Wait",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", obj.name
			));
		} else {
			iTween.ShakePosition (obj, iTween.Hash (
				"x", 0.15f,
				"y", 0.15f,
				"z", 0.15f,
				"time", 0.1f,
				"delay", 0.03f
			));
		}
	}
	
	void Wait (string obj_name)
	{
		// Waits 0.6 s more, then ends the sequence.
		if (obj_name.Contains(this.typo_count.ToString ())) {
			iTween.MoveBy (this.gameObject, iTween.Hash (
			"x", 0,
			"time", 0.6f,
			"oncomplete", "EndAnimation",
			"oncompletetarget", this.gameObject
			));
		}
	}
	
	void EndAnimation ()
	{
		this.StartHousha ();
		this.IsDoneAnimation = true;
			
      // Creates a TouchText object at the end of the animation.
      GameObject touch_text = Instantiate( Resources.Load( "Prefab/AnimationPrefab/TouchTextPrefab" ) ) as GameObject;
      touch_text.name = "TouchText";
	}

}
