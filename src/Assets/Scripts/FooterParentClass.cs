/*
 * Runs the footer of a card-based battle screen: two sliding slots for the previous and next card,
 * history masks over card numbers already played, a looping arrow, and red-flash, camera-shake hit
 * effects. InitChildren must run first, because it caches the child renderers and records the rest
 * positions that SetBeforeNext and its tween callbacks compare against and snap to. Card data is
 * read from the "card_number" and "card_attribute" arrays of JsonBattleData.json_data, indexed by
 * the current turn. Several iTween tweens call private methods of this component by name through
 * onstart or oncomplete, so renaming those methods silently breaks the animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FooterParentClass : MonoBehaviour {
	/// <summary>
	/// Value of select that makes MoveArrow animate the down arrow; any other value animates the up
	/// arrow.
	/// </summary>
	private const int TWEEN_ARROW = 1;
	/// <summary>
	/// Checked at the start of every MoveArrow call, so clearing it ends the arrow loop at the next
	/// cycle.
	/// </summary>
	private bool arrow_flg = false;
	private Vector3 arrow_up_pos, arrow_down_pos;
	/// <summary>
	/// Slot positions: 0 is where a next slot waits, 1 is where it is shown, and 2 is one unit
	/// right of 1, where it exits. Indexes 3 to 5 hold the same three positions for the before
	/// slots. The exit points are built with z set to 0.
	/// </summary>
	private Vector3[] before_next_positions = new Vector3[6];
	private SpriteRenderer before_color_a, before_color_b, before_number_a, before_number_b;
	private SpriteRenderer next_color_a, next_color_b;
	/// <summary>
	/// Filled with the world position of HistoryMask1 to HistoryMask13 in InitHistoryMasks.
	/// </summary>
	private Vector3[] history_mask_positions = new Vector3[13];
	private GameObject history_masks;
	private GameObject bg_obj, red_mask;
	/// <summary>
	/// Indexed by card number minus one, so the renderers under RedNumberMasks must be in hierarchy
	/// order for numbers 1 to 13.
	/// </summary>
	private SpriteRenderer[] red_history_numbers;
	private Color default_color_red_mask;
	private GameObject gc_obj;
	private static Dictionary<string, int> ar;

	/// <summary>
	/// The child paths are fixed; if any of them is missing, Find returns null and the dereference
	/// that follows throws.
	/// </summary>
	public void InitChildren() {
		gc_obj = GameObject.Find ("GameController");
		before_color_a = transform.Find("Before/BeforeColorA").gameObject.GetComponent<SpriteRenderer>();
		before_color_b = transform.Find("Before/BeforeColorB").gameObject.GetComponent<SpriteRenderer>();
		before_number_a = transform.Find("Before/BeforeColorA/BeforeNumberA").gameObject.GetComponent<SpriteRenderer>();
		before_number_b = transform.Find("Before/BeforeColorB/BeforeNumberB").gameObject.GetComponent<SpriteRenderer>();
		next_color_a = transform.Find("Next/NextColorA").gameObject.GetComponent<SpriteRenderer>();
		next_color_b = transform.Find("Next/NextColorB").gameObject.GetComponent<SpriteRenderer>();
		history_masks = transform.Find ("HistoryMasks").gameObject;
		bg_obj = transform.Find ("BackGround").gameObject;
		red_mask = transform.Find("AbsoluteRedMask").gameObject;
		red_history_numbers = transform.Find ("RedNumberMasks").GetComponentsInChildren<SpriteRenderer>();
		red_mask.renderer.enabled = false;
		default_color_red_mask = red_mask.GetComponent<SpriteRenderer>().color;
		InitHistoryMasks();
		// Rest positions are captured here, so the before and next slots must be in their layout
		// positions when InitChildren runs.
		SetBeforeNextHistoryPositions();

		// The arrow start points are recorded before any tween moves the arrows; MoveArrow puts
		// the chosen arrow back here on each cycle.
		arrow_up_pos = transform.Find("ArrowUp").gameObject.transform.position;
		arrow_down_pos = transform.Find("ArrowDown").gameObject.transform.position;
		GameObject arrow = transform.Find("ArrowDown").gameObject;
		arrow.GetComponent<SpriteRenderer>().enabled = false;
		arrow = transform.Find("ArrowUp").gameObject;
		arrow.GetComponent<SpriteRenderer>().enabled = false;
		
	}

	/// <summary>
	/// Reuses the renderers and positions cached by InitChildren, so it must only be called after
	/// InitChildren.
	/// </summary>
	public void ReInit() {
		InitHistoryMasks();
		ResetBeforeHistory();

		GameObject arrow = transform.Find("ArrowDown").gameObject;
		arrow.GetComponent<SpriteRenderer>().enabled = false;
		arrow = transform.Find("ArrowUp").gameObject;
		arrow.GetComponent<SpriteRenderer>().enabled = false;

	}

	public void FlashCurrentMask(int current_num) {
		StartCoroutine(StartFlashCurrentMask(current_num));
	}

	/// <summary>
	/// current_num counts the cards played and starts at 1. Example: 3 hides the red number of card
	/// index 1, blinks the number of card index 2 twice (0.15 s on, 0.15 s off), then leaves it
	/// lit. At 13, the last card, it is left off.
	/// </summary>
	private IEnumerator StartFlashCurrentMask(int current_num) {
		if(current_num - 2 >= 0) {
			red_history_numbers[(int)JsonBattleData.json_data["card"]["card_number"][current_num - 2] - 1].enabled = false;
		}
		int count = 0;
		while(count != 2) {
			yield return new WaitForSeconds(0.15f);
			red_history_numbers[(int)JsonBattleData.json_data["card"]["card_number"][current_num - 1] - 1].enabled = true;
			yield return new WaitForSeconds(0.15f);
			red_history_numbers[(int)JsonBattleData.json_data["card"]["card_number"][current_num - 1] - 1].enabled = false;
			count++;
		}
		if(current_num != 13) {
			red_history_numbers[(int)JsonBattleData.json_data["card"]["card_number"][current_num - 1] - 1].enabled = true;
		}
	}

	/// <summary>
	/// Expects children named HistoryMask1 to HistoryMask13 and at least 13 red number renderers.
	/// </summary>
	public void InitHistoryMasks() {
		for (int i = 1; i <= 13; i++) {
			GameObject history_obj = history_masks.transform.Find("HistoryMask" + i).gameObject;
			SpriteRenderer history_spr = history_obj.GetComponent<SpriteRenderer>();
			history_spr.enabled = false;
			history_mask_positions[i - 1] = history_obj.transform.position;
			red_history_numbers[i - 1].enabled = false;
		}
	}

	/// <summary>
	/// Example: mask_count 2 with card_number starting 5, 9 enables HistoryMask5 and HistoryMask9.
	/// </summary>
	public void MaskNumber(int mask_count) {
		for(int i = 0; i < mask_count; i++) {
			history_masks.transform.Find("HistoryMask" + (int)JsonBattleData.json_data["card"]["card_number"][i]).gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}
	}

	private void SetBeforeNextHistoryPositions() {
		before_next_positions[0] = next_color_b.transform.position;
		before_next_positions[1] = next_color_a.transform.position;
		before_next_positions[2] = new Vector3(next_color_a.transform.position.x + 1.0f, next_color_a.transform.position.y, 0);
		before_next_positions[3] = before_color_b.transform.position;
		before_next_positions[4] = before_color_a.transform.position;
		before_next_positions[5] = new Vector3(before_color_a.transform.position.x + 1.0f, before_color_a.transform.position.y, 0);
	}

	/// <summary>
	/// Only the sprites are cleared; the slot renderers stay where they are.
	/// </summary>
	public void ResetBeforeHistory() {
		before_color_a.sprite = null;
		before_color_b.sprite = null;
		before_number_a.sprite = null;
		before_number_b.sprite = null;
	}

	/// <summary>
	/// At 0, only the next preview is set, to the colour of card index 1, and both next renderers
	/// get it, so whichever one is shown is correct. From 1 to 11, the before slot takes card index
	/// current_number - 1 and the next slot previews index current_number + 1. At 12, only the
	/// before slot updates. Larger values do nothing.
	/// </summary>
	public void SetBeforeNext(int current_number) {
		float time = 0.2f;
		if(current_number == 0) {
			int color_number = GetColorNumber((string)JsonBattleData.json_data["card"]["card_attribute"][current_number + 1]);
			GameObject gc_obj = GameObject.Find("GameController").gameObject;
			next_color_a.sprite = gc_obj.GetComponent<SpriteHolder>().next_color[color_number];
			next_color_b.sprite = gc_obj.GetComponent<SpriteHolder>().next_color[color_number];
		} else if (current_number <= 11) {
			GameObject gc_obj = GameObject.Find("GameController").gameObject;
			int color_number = GetColorNumber((string)JsonBattleData.json_data["card"]["card_attribute"][current_number - 1]);
			int sprite_number = (int)JsonBattleData.json_data["card"]["card_number"][current_number - 1];
			SpriteRenderer move_before_number;
			SpriteRenderer move_before_color;
			SpriteRenderer move_before_back_number;
			SpriteRenderer move_before_back_color;
			// The before renderer sitting exactly at its waiting position gets the new sprites and
			// slides to the shown position, while the other one slides out to the exit.
			// MoveBeforeColorSprite then snaps the exited one back to waiting, so the two
			// renderers swap roles on each call. The exact comparison only holds once the previous
			// 0.2 s tweens have finished.
			if(before_color_b.transform.position == before_next_positions[3]) {
				move_before_color = before_color_b;
				move_before_number = before_number_b;
				move_before_back_color = before_color_a;
				move_before_back_number = before_number_a;
			} else {
				move_before_color = before_color_a;
				move_before_number = before_number_a;
				move_before_back_color = before_color_b;
				move_before_back_number = before_number_b;
			}
			move_before_color.sprite = gc_obj.GetComponent<SpriteHolder>().next_color[color_number];
			// Card numbers are 1-based, hence the minus one into number_holder.
			move_before_number.sprite = gc_obj.GetComponent<SpriteHolder>().number_holder[sprite_number - 1];
			iTween.MoveTo(move_before_back_color.gameObject, iTween.Hash(
			"position", before_next_positions[5],
			"time", time,
			"easetype",iTween.EaseType.easeInCirc,
			"oncomplete", "MoveBeforeColorSprite",
			"oncompleteparams", move_before_back_color.gameObject,
			"oncompletetarget", gameObject));
			iTween.MoveTo(move_before_color.gameObject, iTween.Hash(
			"position", before_next_positions[4],
			"time", time,
			"easetype",iTween.EaseType.easeInCirc));
			//next
			int next_color_number = GetColorNumber((string)JsonBattleData.json_data["card"]["card_attribute"][current_number + 1]);
			SpriteRenderer move_next_color;
			SpriteRenderer move_next_back_color;
			// If next_color_b is waiting, next_color_a is the one shown. It exits to index 2 and
			// MoveNextColorSprite returns it to index 0, while the waiting renderer takes the
			// upcoming colour and moves up to be shown.
			if(next_color_b.transform.position == before_next_positions[0]) {
				move_next_color = next_color_a;
				move_next_back_color = next_color_b;
			} else {
				move_next_color = next_color_b;
				move_next_back_color = next_color_a;
			}
			move_next_back_color.sprite = gc_obj.GetComponent<SpriteHolder>().next_color[next_color_number];
			iTween.MoveTo(move_next_color.gameObject, iTween.Hash(
			"position", before_next_positions[2],
			"time", time,
			"easetype",iTween.EaseType.easeInCirc,
			"oncomplete", "MoveNextColorSprite",
			"oncompleteparams", move_next_color.gameObject,
			"oncompletetarget", gameObject));
			iTween.MoveTo(move_next_back_color.gameObject, iTween.Hash(
			"position", before_next_positions[1],
			"time", time,
			"easetype", iTween.EaseType.easeInCirc));
		} else if(current_number == 12) {
			// There is no card after index 12 to preview, so only the before slot shifts.
			GameObject gc_obj = GameObject.Find("GameController").gameObject;
			int color_number = GetColorNumber((string)JsonBattleData.json_data["card"]["card_attribute"][current_number - 1]);
			int sprite_number = (int)JsonBattleData.json_data["card"]["card_number"][current_number - 1];
			SpriteRenderer move_before_number;
			SpriteRenderer move_before_color;
			SpriteRenderer move_before_back_color;
			SpriteRenderer move_before_back_number;
			if(before_color_b.transform.position == before_next_positions[3]) {
				move_before_color = before_color_b;
				move_before_number = before_number_b;
				move_before_back_color = before_color_a;
				move_before_back_number = before_number_a;
			} else {
				move_before_color = before_color_a;
				move_before_number = before_number_a;
				move_before_back_color = before_color_b;
				move_before_back_number = before_number_b;
			}
			move_before_color.sprite = gc_obj.GetComponent<SpriteHolder>().next_color[color_number];
			move_before_number.sprite = gc_obj.GetComponent<SpriteHolder>().number_holder[sprite_number - 1];
			iTween.MoveTo(move_before_back_color.gameObject, iTween.Hash(
			"position", before_next_positions[5],
			"time", time,
			"easetype",iTween.EaseType.easeInCirc,
			"oncomplete", "MoveBeforeColorSprite",
			"oncompleteparams", move_before_back_color.gameObject,
			"oncompletetarget", gameObject));
			iTween.MoveTo(move_before_color.gameObject, iTween.Hash(
			"position", before_next_positions[4],
			"time", time,
			"easetype",iTween.EaseType.easeInCirc));
		}
	}

	/// <summary>
	/// Called by name from the oncomplete of the next-slot exit tween.
	/// </summary>
	private void MoveNextColorSprite(GameObject moved_next_color) {
		moved_next_color.transform.position = before_next_positions[0];
	}

	/// <summary>
	/// Called by name from the oncomplete of the before-slot exit tween.
	/// </summary>
	private void MoveBeforeColorSprite(GameObject moved_before_color) {
		moved_before_color.transform.position = before_next_positions[3];
	}

	/// <summary>
	/// Maps an attribute to its index in SpriteHolder.next_color. Any other string, including null,
	/// falls through the switch and returns -1.
	/// </summary>
	private int GetColorNumber(string color) {
		int color_number = -1;
		switch(color) {
		case "pink":
			color_number = 0;
			break;
		case "red":
			color_number = 1;
			break;
		case "blue":
			color_number = 2;
			break;
		case "green":
			color_number = 3;
			break;
		}
		return color_number;
	}

	public void SetArrowFlag(bool show) {
		arrow_flg = show;
	}

	public bool GetArrowFlag() {
		return arrow_flg;
	}

	/// <summary>
	/// When the flag is off, both arrows are hidden and made opaque again, and no new cycle is
	/// queued. When it is on, the chosen arrow restarts at its recorded point, moves 1.2 units (0.4
	/// * 3) down or up over 0.51 s, and fades out after 0.1 s. The 0.81 s ScaleTo calls MoveArrow
	/// again with the same select when it completes, which keeps the loop going.
	/// </summary>
	public void MoveArrow(int select) {
		GameObject arrow;
		if(!GetArrowFlag()) {
			arrow = transform.Find("ArrowDown").gameObject;
			arrow.GetComponent<SpriteRenderer>().enabled = false;
			arrow.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 1);
			arrow = transform.Find("ArrowUp").gameObject;
			arrow.GetComponent<SpriteRenderer>().enabled = false;
			arrow.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 1);
			iTween.Init(arrow);
			return;
		}
		Vector3[] array = new Vector3[2];
		float delay = 0.0f;
		if(select == TWEEN_ARROW) {
			arrow = transform.Find("ArrowDown").gameObject;
			arrow.transform.position = arrow_down_pos;
			arrow.GetComponent<SpriteRenderer>().enabled = true;
			array[0] = arrow_down_pos;
			array[1] = new Vector3(arrow_down_pos.x, arrow_down_pos.y - 0.4f * 3, arrow_down_pos.z);
			delay = -0.3f;
		} else {
			arrow = transform.Find("ArrowUp").gameObject;
			arrow.transform.position = arrow_up_pos;
			arrow.GetComponent<SpriteRenderer>().enabled = true;
			array[0] = arrow_up_pos;
			array[1] = new Vector3(arrow_up_pos.x, arrow_up_pos.y + 0.4f * 3, arrow_up_pos.z);
			delay = 0.3f;
		}
		// Restores full opacity, because the previous cycle's ColorTo faded the arrow to alpha 0.
		arrow.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 1);
		// Stops tweens still running on the arrow so repeated calls do not stack paths or
		// callbacks.
		iTween.Stop(arrow);
		iTween.MoveTo(arrow, iTween.Hash (
					"path", array,
					"time", 0.51f,
					"easetype", iTween.EaseType.easeOutSine,
					"name", "arrow"
				));
			
		iTween.ColorTo(arrow, iTween.Hash (
					"a", 0.0f,
					"time", 0.1f,
					"delay", 0.1f,
					"easetype", iTween.EaseType.linear
			));

		iTween.ScaleTo(arrow, iTween.Hash (
					"x", 1.0f,
					"time", 0.81f,
					"oncomplete", "MoveArrow",
					"oncompleteparams", select,
					"oncompletetarget", gameObject
			));
	}

	private void DoArrowLoop(int select){
		MoveArrow(select);
	}

	/// <summary>
	/// ColorFrom starts the background at red and tweens it back to its current colour over 1 s.
	/// </summary>
	public void BackGroundRedAnimation() {
		iTween.ColorFrom(bg_obj, iTween.Hash(
			"color", Color.red,
			"time", 1.0f
			));
	}

	public void AllDisplayRedMasked(float delay, int combo) {
		StartCoroutine(AllDisplayRedMaskedAnimation(delay, combo));
	}

	/// <summary>
	/// Seeding with the frame count varies the offsets between calls. combo up to 3 gives one hit,
	/// 4 to 7 gives two, and above 7 gives four. Each hit waits 0.14 s, then shakes the camera for
	/// 0.07 s, with the red mask shown by the onstart callback and hidden by the oncomplete
	/// callback. It also plays the attack sound and spawns a hit effect near
	/// Constants.SABAO_HIT_CENTER_POS.
	/// </summary>
	private IEnumerator AllDisplayRedMaskedAnimation(float delay, int combo) {
		yield return new WaitForSeconds(delay);
		int seed = Time.frameCount;
		Vector3 yardstick_pos = Constants.SABAO_HIT_CENTER_POS;
		var rand = new System.Random(seed);
		float random_deg = rand.Next(0,360);
		float random_rad = random_deg * Mathf.PI / 180.0f;
		// Distance ranges from (0 - 10) * 0.2 = -2.0 to (19 - 10) * 0.2 = 1.8; a negative value
		// flips the offset to the opposite side.
		float random_dis = ((float)(rand.Next(0,20)) - 10.0f) * 0.2f;
		float random_x = random_dis * Mathf.Cos(random_rad);
		float random_y = random_dis * Mathf.Sin(random_rad);
		int count = 1;
		if (combo > 7) {
			count = 4;
		} else if(combo > 3) {
			count = 2;
		}
		for(int j=0;j<count;j++){
			yield return new WaitForSeconds(0.14f);
			iTween.ShakePosition(Camera.main.gameObject, iTween.Hash(
				"y", -0.2f,
				"time", 0.07f,
				"onstart", "StartAllDisplayRedMasked",
				"onstarttarget", gameObject,
				"oncomplete", "EndAllDisplayRedMasked",
				"oncompletetarget", gameObject
				));
			gc_obj.SendMessage("PlaySE", AudioController.SE_ATTACK);
				Vector3 random_pos = new Vector3(random_x,random_y,0.0f);
				Vector3 explode_pos = yardstick_pos + random_pos;
				// The angle turns by 2.4 radians per hit, so successive effects spread around the
				// centre.
				random_rad+=2.4f;
				random_dis = ((float)(rand.Next(0,20)) - 10.0f) * 0.2f;
				random_x = random_dis * Mathf.Cos(random_rad);
				random_y = random_dis * Mathf.Sin(random_rad);
				random_pos = new Vector3(random_x,random_y,0.0f);
				explode_pos = yardstick_pos + random_pos;
				GameObject hit_effect = Instantiate(Resources.Load("Prefab/EffectPrefab/HitPrefab")) as GameObject;
				hit_effect.transform.position = explode_pos;
				hit_effect.transform.localScale = new Vector3(3.0f,3.0f,3.0f);
				// A MoveBy of 0 leaves the effect in place; it only times 0.2 s before
				// DestroyHiEffect removes the instance.
				iTween.MoveBy(hit_effect, iTween.Hash(
					"x", 0,
					"time", 0.2f,
					"easetype", iTween.EaseType.easeInBack,
					"oncomplete", "DestroyHiEffect",
					"oncompleteparams", hit_effect,
					"oncompletetarget", gameObject
					));
		}
	}
	private void StartAllDisplayRedMasked () {
		red_mask.renderer.enabled = true;
	}

	private void EndAllDisplayRedMasked () {
		red_mask.renderer.enabled = false;
	}

	private void DestroyHiEffect (GameObject hit){
		Destroy(hit);
	}

	public void AllDisplayRedMasked(float delay) {
	StartCoroutine(AllDisplayRedMaskedAnimation(delay));
}

/// <summary>
/// Shows the red mask, shakes the main camera for 0.1 s, and hides the mask again 0.4 s later.
/// CameraPrefab is looked up when the tween is created and handed to ShakeEnd.
/// </summary>
public IEnumerator AllDisplayRedMaskedAnimation(float delay) {
		yield return new WaitForSeconds(delay);
		red_mask.renderer.enabled = true;
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash(
			"x", -0.1f,
			"y", -0.1f,
			"time", 0.1f,
			"oncomplete", "ShakeEnd",
			"oncompleteparams", GameObject.Find("CameraPrefab").gameObject,
			"oncompletetarget", gameObject
			));
		yield return new WaitForSeconds(0.4f);
		red_mask.renderer.enabled = false;
	}
	private void ShakeEnd(GameObject move_shake) {
		// The null check covers the object having been destroyed before the shake finished.
		if(move_shake != null) {
			iTween.Stop(move_shake);
		}
	}

	public void OnCompleteTween(int tween_id) {
	}
}
