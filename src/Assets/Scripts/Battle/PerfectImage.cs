/*
 * Plays a "PERFECT!" banner that shows the perfect bonus in up to four digit sprites. Init finds
 * the two Animators and the children named "0" to "3". StartAnimation waits one second and then
 * sets the parent Animator's start flag. StartElectro shows the final digits and waits two seconds
 * before EndAnimation. Move and SlotNumber cycle the digits like a slot machine before showing the
 * real number, and EndAnimation sets IsDoneAnimation and creates a TouchText object.
 */
using UnityEngine;

/// <summary>
/// PERFECT!イベント記録更新 画像
/// </summary>
public class EventPerfectImage : MonoBehaviour
{
	[SerializeField]
	private Sprite[]
		number_sprites;

	SpriteRenderer[]
		children_renderer;
	Animator
		parent_animator,
		child_animator;
	public int perfect_point = 0;
	Vector3
		home_position;

	int slot_count = 0;
	
	public void SetPerfectPoint (int perfect_point)
	{
		this.perfect_point = perfect_point;
	}
	
	public int GetPerfectPoint ()
	{
		return this.perfect_point;
	}
	
	public bool IsAnimationStart { get; set; }
	public bool IsDoneAnimation { get; set; }

	public void Init ()
	{
		this.IsAnimationStart = false;
		this.IsDoneAnimation = false;

		this.home_position = this.transform.position;

		this.parent_animator = this.GetComponent<Animator> ();
		this.child_animator = transform.Find ("flame_top").GetComponent<Animator> ();

		// Fixed at four digits, so perfect_point needs four digits or fewer.
		this.children_renderer = new SpriteRenderer[4];

		for (int i = 0; i < this.children_renderer.Length; i++) {
			this.children_renderer [i] = transform.Find (i.ToString ()).GetComponent<SpriteRenderer> ();
		}
	}
	
	/// <summary>
	/// Child 0 gets the rightmost digit, as on the colosseum board; children past the last digit
	/// get no sprite.
	/// </summary>
	public void SetNumberImage ()
	{
		string point_str = this.perfect_point.ToString ();
		
		for (int i = 0; i < point_str.Length; i++) {
			int num = int.Parse (point_str.Substring (point_str.Length - (i + 1), 1));
			this.children_renderer [i].sprite = this.number_sprites [num];
			this.children_renderer[i].renderer.enabled = true;
		}
		for (int i = 0; i < this.children_renderer.Length; i++) {
			if (i > point_str.Length - 1) {
				this.children_renderer [i].sprite = null;
			}
		}
	}
	
	public void StartAnimation ()
	{
		this.IsAnimationStart = true;

		// A zero-distance MoveBy used as a one-second timer.
		iTween.MoveBy (this.gameObject, iTween.Hash (
			"y", 0,
			"time", 1.0f,
			"oncomplete", "StartAnime",
			"oncompletetarget", this.gameObject
		));
	}
	
	void StartAnime ()
	{
		this.parent_animator.SetBool ("IsStartedAnime", true);
	}
	
	public void StartElectro ()
	{
		this.child_animator.SetBool ("IsStartedAnimeChild", true);
		this.SetNumberImage ();
		// Child 3, the fourth digit from the right, is hidden after the digits are set.
		this.children_renderer[3].renderer.enabled = false;
		
		iTween.MoveBy (this.gameObject, iTween.Hash (
			"y", 0,
			"time", 2.0f,
			"oncomplete", "EndAnimation",
			"oncompletetarget", this.gameObject
		));
	}
	
	/// <summary>
	/// Both Animators are disabled whether is_visible is true or false.
	/// </summary>
	public void SetVisible (bool is_visible)
	{
		this.parent_animator.enabled = false;
		this.child_animator.enabled = false;
		
		SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer renderer in renderers) {
			renderer.enabled = is_visible;
		}
	}

	void Move ()
	{
		iTween.FadeFrom (this.gameObject, iTween.Hash (
			"alpha", 0,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear
		));

		iTween.MoveTo (this.gameObject, iTween.Hash (
			"y", 3,
			"time", 1.0f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "SlotNumber",
			"oncompletetarget", this.gameObject
		));
	}

	/// <summary>
	/// Every 0.025 s all digits show slot_count mod 10. Calls with slot_count 0 to 30 spin the
	/// digits, 31 steps or about 0.78 s, and the next call shows the real number.
	/// </summary>
	void SlotNumber ()
	{
		if ( this.slot_count > 30 ) {
			this.ShowNumber ();
		} else {
			for (int i = 0; i < this.children_renderer.Length; i++) {
				this.children_renderer [i].sprite = this.number_sprites [(this.slot_count % 10)];
			}

			iTween.MoveBy (this.gameObject, iTween.Hash (
				"y", 0,
				"time", 0.025f,
				"oncomplete", "SlotNumber",
				"oncompletetarget", this.gameObject
			));
		}

		this.slot_count++;
	}

	void ShowNumber () {
		this.SetNumberImage ();
		iTween.MoveBy (this.gameObject, iTween.Hash (
			"y", 0,
			"time", 1.0f,
			"oncomplete", "EndAnimation",
			"oncompletetarget", this.gameObject
		));
	}

	void EndAnimation ()
	{
		this.IsDoneAnimation = true;
		
      GameObject touch_text = Instantiate( Resources.Load( "Prefab/AnimationPrefab/TouchTextPrefab" ) ) as GameObject;
      touch_text.name = "TouchText";
	}
	
	/// <summary>
	/// Plays the skill sound when an AudioController component is found.
	/// </summary>
	public void PlaySE(){
		AudioController ac = GameObject.Find("AudioController").GetComponent<AudioController>();
		if(ac != null){
			ac.PlaySE(AudioController.SE_SKILL);
		}
	}
}
