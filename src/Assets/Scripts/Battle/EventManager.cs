/*
 * Holds colosseum scoring and the objects that show it during a battle. ColosseumScore does the
 * arithmetic from the point data, the stored high score and the perfect bonus. ColosseumScoreBoard
 * shows an integer as digit sprites and can slide or switch to a new-record board. EventManager
 * creates these parts from prefabs as its own children and forwards calls to them.
 * SetColosseumParts must run before the score setters and the score board calls, and
 * SetPerfectPoint must run before it for the perfect bonus to reach the score.
 */
using UnityEngine;

/// <summary>
/// Colosseum score.
/// </summary>
public class ColosseumScore
{
	/// <summary>
	/// The current_ values are points from this battle and the total_ values are the sum from
	/// earlier battles; SetCurrentPointData sets all five.
	/// </summary>
	int current_defeat_pt = 0;
	int current_effect_pt = 0;
	float current_revising_point = 0f;

	int total_defeat_pt = 0;
	int total_effect_pt = 0;
	int total_perfect_pt = 0;

	public ColosseumScore ()
	{

	}

	public void SetCurrentPointData (
		int current_defeat_pt,
		int current_effect_pt,
		int total_defeat_pt,
		int total_effect_pt,
		int total_perfect_pt)
	{
		this.current_defeat_pt = current_defeat_pt;
		this.current_effect_pt = current_effect_pt;

		this.total_defeat_pt = total_defeat_pt;
		this.total_effect_pt = total_effect_pt;
		this.total_perfect_pt = total_perfect_pt;
	}

	public int HighScore { private get; set; }

	public int PerfectPoint { private get; set; }

	public double RevisingEffect { private get; set; }

	/// <summary>
	/// The perfect bonus counts only when has_perfect is true: defeat 40, effect 20 and
	/// PerfectPoint 10 give 70 with a perfect and 60 without.
	/// </summary>
	public int CurrentBattleScore (bool has_perfect)
	{
		int current_battle_score = this.current_defeat_pt + this.current_effect_pt;
		if (has_perfect) {
			current_battle_score += this.PerfectPoint;
		}
		return current_battle_score;
	}

	/// <summary>
	/// Only earlier battles are added here, so it is the score shown before the current battle is
	/// counted.
	/// </summary>
	public int GetOldTotalScore ()
	{
		return this.total_defeat_pt + this.total_effect_pt + this.total_perfect_pt;
	}

	public int GetNewTotalScore (bool has_perfect)
	{
		return this.CurrentBattleScore (has_perfect) + this.GetOldTotalScore ();
	}

	public bool IsNewRecord (bool has_perfect)
	{
		return this.GetNewTotalScore (has_perfect) > this.HighScore;
	}

	/// <summary>
	/// True only when this battle takes the total past the high score for the first time. With a
	/// high score of 100, an old total of 90 and a battle score of 15 gives 105 &gt; 100, so true;
	/// an old total of 110 is already above it, so false; an old total of 80 reaches only 95, so
	/// false.
	/// </summary>
	public bool IsFirstNewRecord (bool has_perfect)
	{
		int old_total_score = this.GetOldTotalScore ();
		if (old_total_score > this.HighScore) {
			return false;
		} else if (Mathf.CeilToInt (this.CurrentBattleScore (has_perfect)) + old_total_score <= this.HighScore) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// dCoef is 10^0 = 1, so positive values are rounded up and others down to a whole number: 2.3
	/// gives 3 and -2.3 gives -3.
	/// </summary>
	public double ToRoundUp (double dValue)
	{
		double dCoef = System.Math.Pow (10, 0);
		return dValue > 0 ? System.Math.Ceiling (dValue * dCoef) / dCoef : System.Math.Floor (dValue * dCoef) / dCoef;
	}
}
/// <summary>
/// Colosseum score board.
/// </summary>
public class ColosseumScoreBoard : MonoBehaviour
{
	[SerializeField]
	private Sprite
		new_record_board;

	TextMesh
		text_mesh;
	SpriteRenderer[]
		children_renderer;
	Vector3
		home_position;
	Sprite[] numberSprites;
    
	/// <summary>
	/// Expects children named "0" to childCount-1, each with a SpriteRenderer; child "0" holds the
	/// rightmost digit.
	/// </summary>
	public void Init ()
	{
		// Stored so MoveToDisplay and MoveToHome can be measured from the starting spot.
		this.home_position = this.transform.position;
        
		this.children_renderer = new SpriteRenderer[this.transform.childCount];
		for (int i = 0; i < this.children_renderer.Length; i++) {
			this.children_renderer [i] = transform.Find (i.ToString ()).GetComponent<SpriteRenderer> ();
		}
		
		numberSprites = GameObject.Find("GameController").GetComponent<SpriteHolder>().times_number;
	}

	public void SetText (string text)
	{
	}
	
	/// <summary>
	/// Fills digits from the right: 305 puts 5 in child 0, 0 in child 1 and 3 in child 2, and hides
	/// every child past the last digit. The point needs no more digits than there are children.
	/// </summary>
	public void SetScoreBoard (int point)
	{
		string point_str = point.ToString ();
		
		for (int i = 0; i < point_str.Length; i++) {
			int num = int.Parse (point_str.Substring (point_str.Length - (i + 1), 1));
			this.children_renderer [i].sprite = numberSprites [num];
				this.children_renderer[i].enabled = true;
		}
		for (int i = 0; i < this.children_renderer.Length; i++) {
			if (i > point_str.Length - 1) {
					this.children_renderer[i].enabled = false;
			}
		}
	}

	/// <summary>
	/// Hides the board and all its digits, then turns only the root renderer back on with the
	/// new-record sprite.
	/// </summary>
	public void SetNewRecordBoard ()
	{
		this.SetVisible (false);
		this.GetComponent<SpriteRenderer> ().sprite = this.new_record_board;
		this.GetComponent<SpriteRenderer> ().renderer.enabled = true;
	}

	private void SetVisible (bool is_visible)
	{
		this.renderer.enabled = is_visible;
		SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer renderer in renderers) {
				renderer.enabled = is_visible;
		}
	}

	public void MoveToDisplay (float time)
	{
		// Slides the board 1.2 units below its home position.
		this.MoveTo (new Vector3 (this.home_position.x, this.home_position.y - 1.2f, 0), time);
	}

	public void MoveToHome (float time)
	{
		this.MoveTo (this.home_position, time);
	}

	private void MoveTo (Vector3 position, float time)
	{
		iTween.MoveTo (this.gameObject, iTween.Hash (
			"position", position,
			"time", time,
			"easetype", iTween.EaseType.easeOutQuad
		));
	}
}
/// <summary>
/// Event manager.
/// 青天井のスコア表示 Ver.
/// </summary>
public class EventManager : MonoBehaviour
{
	/// <summary>
	/// A public constant that this file never reads.
	/// </summary>
	public const int ONE_STAGE_RANKING = 3;

	ColosseumScoreBoard
		event_text;
	EventPerfectImage
		perfect_image;
	EventNewRecordImage
		event_new_record;

	ColosseumScore
		score_info;

	bool is_colosseum = false;

	bool has_perfect = false;

	public int PerfectPoint { get; set; }

	/// <summary>
	/// Also clears the perfect flags, so a reused manager does not keep the last battle's bonus.
	/// </summary>
	public void Init ()
	{
		this.SetObjectName ();
		this.DestroyChildren ();

		this.HasPerfectPoint = false;
		this.PerfectPoint = 0;
	}

	private void SetObjectName ()
	{
		this.name = this.GetType ().ToString ();
	}

	private void MakeChild (Transform target)
	{
		target.parent = this.transform;
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount does not change while this loop
	/// runs.
	/// </summary>
	private void DestroyChildren ()
	{
		for (int i = 0; i < this.transform.childCount; i++) {
			Destroy (this.transform.GetChild (i).gameObject);
		}
	}

	public bool IsColosseum {
		get {
			return this.is_colosseum;
		}
	}

	public void SetHasPerfect (bool has_perfect)
	{
		this.has_perfect = has_perfect;
	}

	public bool HasPerfect ()
	{
		return this.has_perfect;
	}

	public bool HasPerfectPoint { get; set; }

	/// <summary>
	/// Creates score_info; the score setters and the score board calls below need this to have run
	/// first.
	/// </summary>
	public void SetColosseumParts ()
	{
		this.score_info = new ColosseumScore ();
		this.is_colosseum = true;

		GameObject event_score_board = Instantiate (Resources.Load ("Prefab/Event/EventColosseum/ColosseumScoreBoard")) as GameObject;
		this.event_text = event_score_board.GetComponent<ColosseumScoreBoard> ();
		event_score_board.name = this.event_text.GetType ().ToString ();
		this.MakeChild (event_score_board.transform);

		GameObject event_new_record_obj = Instantiate (Resources.Load ("Prefab/Event/EventColosseum/EventNewRecordImage")) as GameObject;
		this.event_new_record = event_new_record_obj.GetComponent<EventNewRecordImage> ();
		event_new_record_obj.name = this.event_new_record.GetType ().ToString ();
		this.MakeChild (event_new_record_obj.transform);

		this.event_text.Init ();
		this.event_new_record.Init ();

		// Copies PerfectPoint at this moment, so SetPerfectPoint must be called before this method
		// for the bonus to count.
		this.score_info.PerfectPoint = PerfectPoint;
	}


	/// <summary>
	/// 過去最高記録をセットします
	/// </summary>
	/// <param name="high_score">High score.</param>
	public void SetHighScore (int high_score)
	{
		this.score_info.HighScore = high_score;
	}

	public void SetRevisingEffect (float revising_effect)
	{
		this.score_info.RevisingEffect = revising_effect;
	}

	public void SetCurrentPointData (int current_defeat_pt, int current_effect_pt, int total_defeat_pt, int total_effect_pt, int total_perfect_pt)
	{
		this.score_info.SetCurrentPointData (current_defeat_pt, current_effect_pt, total_defeat_pt, total_effect_pt, total_perfect_pt);
	}

	/// <summary>
	/// バトル前に表示する現在の獲得スコアをセットする
	/// </summary>
	public void SetOldTotalScoreBoard ()
	{
		this.event_text.SetScoreBoard (this.score_info.GetOldTotalScore());
	}

	/// <summary>
	/// バトル後に表示するスコアをセットする
	/// </summary>
	public void SetNewTotalScoreBoard ()
	{
		// Only switches the board to the new-record sprite; no score is shown here.
		this.event_text.SetNewRecordBoard ();
	}

	/// <summary>
	/// Always clears has_perfect. The perfect image exists only when point &gt; 0, so the perfect
	/// image methods below need such a call first.
	/// </summary>
	public void SetPerfectPoint (int point)
	{
		this.PerfectPoint = point;
		this.SetHasPerfect (false);

		if (point > 0) {
			this.HasPerfectPoint = true;
			GameObject event_perfect_point_obj = Instantiate (Resources.Load ("Prefab/Event/EventColosseum/EventPerfectImage")) as GameObject;
			this.perfect_image = event_perfect_point_obj.GetComponent<EventPerfectImage> ();
			event_perfect_point_obj.name = this.perfect_image.GetType ().ToString ();
			this.MakeChild (event_perfect_point_obj.transform);

			this.perfect_image.Init ();
			this.perfect_image.SetPerfectPoint (point);
		}
	}

	/// <summary>
	/// Returns false when SetColosseumParts has not run, because score_info is then null.
	/// </summary>
	public bool IsNewRecord ()
	{
		if (this.score_info == null) {
			return false;
		}
		return this.score_info.IsNewRecord (this.has_perfect);
	}

	public bool IsFirstNewRecord ()
	{
		if (this.score_info == null) {
			return false;
		}
		return this.score_info.IsFirstNewRecord (this.has_perfect);
	}

	public void StartPerfectImageAnimation ()
	{
		this.perfect_image.StartAnimation ();
	}

	public bool IsStartPerfectImageAnimation ()
	{
		return this.perfect_image.IsAnimationStart;
	}

	public bool IsDonePerfectImageAnimation ()
	{
		return this.perfect_image.IsDoneAnimation;
	}

	public void SetVisibleOfEventPerfectImage (bool is_visible)
	{
		this.perfect_image.SetVisible (is_visible);
	}

	public void DestroyPerfectImage ()
	{
		Destroy (perfect_image.gameObject);
	}

	public void StartEventNewRecordAnimation (float delay)
	{
		this.event_new_record.StartAnimation (delay);
	}

	public bool IsStartEventNewRecordAnimation ()
	{
		return this.event_new_record.IsAnimationStart;
	}

	public bool IsDoneEventNewRecordAnimation ()
	{
		return this.event_new_record.IsDoneAnimation;
	}

	public void SetVisibleOfEventNewRecord (bool is_visible)
	{
		this.event_new_record.SetVisible (is_visible);
	}
}
