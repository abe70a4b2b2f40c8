// The host's part: what Unity would load from the scene files and the prefab assets, which this project lacks.
// Only what a blank placeholder would not do is built here; missing art is blank.
using System;
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		/// <summary>
		/// Builds sprites named name0 to name(count-1); App.Shown keeps only the last character of
		/// a shown sprite's name, so with Blank(10) the sprite blank7 reads back as 7.
		/// </summary>
		static Sprite[] Blank(int count, string name = "blank")
		{
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++) sprites[i] = new Sprite(name + i);
			return sprites;
		}

		/// <summary>
		/// Clips are numbered from 1, not 0: Clips("se", 15) gives se1 to se15, so clip k sits at
		/// index k-1.
		/// </summary>
		static AudioClip[] Clips(string name, int count)
		{
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++) clips[i] = new AudioClip(name + (i + 1));
			return clips;
		}

		/// <summary>
		/// localPosition is set after the parent, so it is relative to the parent; the two-argument
		/// overload puts the child exactly on its parent.
		/// </summary>
		static GameObject Child(GameObject parent, string name, Vector3 local_position)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = local_position;
			return go;
		}

		static GameObject Child(GameObject parent, string name) { return Child(parent, name, Vector3.zero); }

		/// <summary>
		/// The 1.5 by 0.8 BoxCollider2D gives a touch aimed at the button's screen position
		/// something to hit.
		/// </summary>
		static GameObject Button(GameObject parent, string name, Vector3 position)
		{
			GameObject button = Child(parent, name, position);
			button.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.8f);
			return button;
		}

		/// <summary>Blank sprites named after the inspector's arrays, so that what is shown can be read back.</summary>
		static void Art(SpriteHolder holder)
		{
			// Walks only the public instance fields declared on SpriteHolder itself, and fills
			// each array in place, so each keeps its length. A field that is not a Sprite[] fails
			// the cast with InvalidCastException, and a field still null throws at sprites.Length.
			foreach (System.Reflection.FieldInfo f in typeof(SpriteHolder).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
			{
				Sprite[] sprites = (Sprite[])f.GetValue(holder);
				for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite(f.Name + i);
			}
		}

		public static void Register()
		{
			// These level numbers are the ones App loads: Home 0, Tutorial 1, Battle 2. Every call
			// of Register also registers the prefabs again, and App calls it once per App.
			Host.RegisterLevel(0, Home);
			Host.RegisterLevel(1, () => Battle(true));
			Host.RegisterLevel(2, () => Battle(false));
			Prefabs();
		}

		/// <summary>Level 0: the native app's web view.</summary>
		static void Home()
		{
			GameObject home = new GameObject("WebView");
			home.AddComponent<WebViewController>();
			WebViewSEController se = home.AddComponent<WebViewSEController>();
			home.AddComponent<AudioSource>();
			se.audio_bgm_holder = Clips("bgm", 10);
			se.audio_se_holder = Clips("se", 15);
		}

		/// <summary>Level 2 battle, or level 1 tutorial (TutrialController on the object named GameController).</summary>
		static void Battle(bool tutorial)
		{
			GameObject camera = new GameObject("CameraPrefab");
			// z -10 puts the camera in front of everything this level builds, whose z runs from -5
			// (the modal buttons) to 1 (QuestStage).
			camera.transform.position = new Vector3(0, 0, -10);
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraClass>();

			GameObject controller = new GameObject("GameController");
			// The tutorial puts JsonBattleData, Constants and TutrialController on GameController,
			// while the battle adds only GameController. App.Current and App.StateLine tell the
			// two apart by Application.loadedLevel, not by these components.
			if (tutorial)
			{
				controller.AddComponent<JsonBattleData>();
				controller.AddComponent<Constants>();
				TutrialController t = controller.AddComponent<TutrialController>();
				t.tutrial_pop_ups = Blank(24, "tutrial_pop_up");
				// Starts hidden. App.StateLine reports a pop-up only while this renderer is
				// enabled, and names it by its sprite, one of tutrial_pop_up0 to tutrial_pop_up23.
				Child(controller, "TutrialPopUp").AddComponent<SpriteRenderer>().enabled = false;
			}
			else controller.AddComponent<GameController>();
			controller.AddComponent<AnimationController>();
			// AnimationController and a SpriteHolder full of named blank sprites are added in both
			// levels.
			Art(controller.AddComponent<SpriteHolder>());

			GameObject audio = new GameObject("AudioController");
			AudioController audio_ctrl = audio.AddComponent<AudioController>();
			audio.AddComponent<AudioSource>();
			// The battle's clip arrays are separate from the home's: 6 bgm and 18 se here, against
			// 10 and 15 in Home.
			audio_ctrl.audio_bgm_holder = Clips("bgm", 6);
			audio_ctrl.audio_se_holder = Clips("se", 18);
			audio_ctrl.audio_sabao_burst_holder = Clips("burst", 6);
			audio_ctrl.audio_win_voice_se_holder = Clips("win_voice", 3);
			audio_ctrl.audio_lose_voice_se_holder = Clips("lose_voice", 3);

			GameObject modal = new GameObject("ModalParent");
			modal.AddComponent<ModalParentClass>();
			// App.StateLine finds ModalParent/ModalSmall by this path and reads its TitleText and
			// MainText children; renaming any of them breaks that read.
			GameObject small = Child(modal, "ModalSmall");
			Child(small, "TitleText").AddComponent<GUIText>();
			Child(small, "MainText").AddComponent<GUIText>();
			GameObject yes_no = Child(small, "YesNoObject");
			// Yes and No sit 2.4 apart, so their 1.5-wide colliders (-1.95 to -0.45 and 0.45 to
			// 1.95) do not overlap. Back takes the middle at the same height.
			Button(yes_no, "ButtonYes", new Vector3(-1.2f, -1.5f, -5));
			Button(yes_no, "ButtonNo", new Vector3(1.2f, -1.5f, -5));
			Button(small, "ButtonBack", new Vector3(0, -1.5f, -5));

			GameObject header = new GameObject("Header");
			header.AddComponent<HeaderParentClass>();
			Child(header, "Medal", new Vector3(-2, 4.4f, 0));
			Child(header, "Tresure", new Vector3(2, 4.4f, 0));
			Child(header, "QuestStage", new Vector3(0, 2.4f, 1));
			Child(header, "QuestBackgroundMask", new Vector3(0, 2.4f, 0));
			Child(header, "WarningImage", new Vector3(0, 2.4f, 0));

			GameObject footer = new GameObject("Footer");
			footer.AddComponent<FooterParentClass>();
			GameObject masks = Child(footer, "RedNumberMasks", new Vector3(0, -4.2f, 0));
			// RedNumber1 to RedNumber13: thirteen, the same count as the /13 in App.StateLine's
			// card line.
			for (int i = 1; i <= 13; i++) Child(masks, "RedNumber" + i).AddComponent<SpriteRenderer>();
			Button(footer, "Next", new Vector3(2.7f, -4.3f, 0));

			if (tutorial)
			{
				// These tutorial-only objects sit at the scene root, not under GameController.
				new GameObject("ArrowPopUp").AddComponent<SpriteRenderer>();
				new GameObject("ArrowSabaoParent");
				new GameObject("Finger").AddComponent<SpriteRenderer>();
			}
		}

		static void Prefabs()
		{
			// Each entry registers, under a resource path, the code that fills in the object Host
			// hands it. Only children and components that the game's scripts look up are added;
			// the rest of each prefab is left out.
			Host.RegisterPrefab("Prefab/AnimationPrefab/LoadingPrefab", go =>
			{
				go.AddComponent<LoadingAnimationClass>();
				Child(go, "LoadingBackGround");
				Child(go, "LoadCardRotation");
			});
			Host.RegisterPrefab("Prefab/EffectPrefab", go =>
			{
				go.AddComponent<EffectParentClass>();
				GameObject end = Child(go, "GameEndText");
				// EndText1 to EndText12 are each given a SpriteRenderer under GameEndText.
				for (int i = 1; i <= 12; i++) Child(end, "EndText" + i).AddComponent<SpriteRenderer>();
			});
			Host.RegisterPrefab("Prefab/CardPrefab", go =>
			{
				GameObject front = Child(go, "CardFront");
				front.AddComponent<SpriteRenderer>();
				// App.TopCard aims every swipe and hold at CardN/CardFront, so the 1.6 by 2.2
				// collider on the front is what those gestures hit.
				front.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 2.2f);
				Child(front, "CardUpperNumber").AddComponent<SpriteRenderer>();
				Child(front, "CardLowerNumber").AddComponent<SpriteRenderer>();
				Child(go, "CardBack").AddComponent<SpriteRenderer>();
			});
			Host.RegisterPrefab("Prefab/Sabao/SabaoPrefab", go =>
			{
				go.AddComponent<SabaoParameter>();
				// App.ScreenOf aims at SabaoN/CharaBubble, so the bubble carries the collider, at
				// BoxCollider2D's default size.
				GameObject bubble = Child(go, "CharaBubble");
				bubble.AddComponent<SpriteRenderer>();
				bubble.AddComponent<BoxCollider2D>();
				Animator burst = Child(go, "SabaoBurst").AddComponent<Animator>();
				burst.entry_state = "Wait";
				burst.state_time = 0.3f;
				Child(go, "SabaoSkillReady").AddComponent<Animator>();
			});
			Host.RegisterPrefab("Prefab/AnimationPrefab/BattleStartText", go =>
			{
				go.AddComponent<BattleStartTextClass>().number_holder = Blank(10);
			});
			Host.RegisterPrefab("Prefab/Event/EventColosseum/EventPerfectImage", go =>
			{
				EventPerfectImage image = go.AddComponent<EventPerfectImage>();
				// number_sprites is private, so it is set by reflection. If that field is renamed,
				// GetField returns null and SetValue throws.
				typeof(EventPerfectImage).GetField("number_sprites", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(image, Blank(10));
				go.AddComponent<Animator>().bool_events["IsStartedAnime"] = "StartElectro";
				// Digit children 0 to 3, which App.Shown reads as the perfect point.
				for (int i = 0; i < 4; i++) Child(go, i.ToString()).AddComponent<SpriteRenderer>();
			});
			Host.RegisterPrefab("Prefab/Event/EventColosseum/EventNewRecordImage", go =>
			{
				go.AddComponent<EventNewRecordImage>();
				for (int i = 1; i <= 5; i++) Child(go, "Typo" + i).AddComponent<SpriteRenderer>();
				Child(go, "Housha1").AddComponent<Animation>();
				Child(go, "Housha2").AddComponent<Animation>();
			});
			Host.RegisterPrefab("Prefab/Event/EventColosseum/ColosseumScoreBoard", go =>
			{
				go.AddComponent<ColosseumScoreBoard>();
				go.AddComponent<SpriteRenderer>();
				// Digit children 0 (ones) to 4, the five that App.Shown reads, so the board shows
				// at most five digits.
				for (int i = 0; i < 5; i++) Child(go, i.ToString()).AddComponent<SpriteRenderer>();
			});
			Host.RegisterPrefab("Prefab/Event/SpecialEffect/MagicianSkill", go =>
			{
				MagicianSkill skill = go.AddComponent<MagicianSkill>();
				System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
				// Both fields are private and are filled by reflection with two blank sprites
				// each; a renamed field throws here.
				typeof(MagicianSkill).GetField("magician_images", flags).SetValue(skill, Blank(2));
				typeof(MagicianSkill).GetField("stick_images", flags).SetValue(skill, Blank(2));
				GameObject icon = Child(go, "MagicianSkillIcon");
				icon.AddComponent<MagicianSkillIcon>();
				icon.AddComponent<SpriteRenderer>();
				// Two digit children, read by App.Shown under MagicianSkill/MagicianSkillIcon as
				// the charm number.
				for (int i = 0; i < 2; i++) Child(icon, i.ToString()).AddComponent<SpriteRenderer>();
				Child(Child(go, "MissParent"), "MissText").AddComponent<SpriteRenderer>();
				Child(Child(Child(go, "MagicianImage"), "MagicParticle"), "MagicParticleGlow");
			});
			Host.RegisterPrefab("Prefab/EffectPrefab/EnemyDamageText", go =>
			{
				go.AddComponent<EnemyDamageTextClass>();
				go.AddComponent<TextMesh>();
				Child(go, "Shadow").AddComponent<TextMesh>();
			});
			Host.RegisterPrefab("Prefab/DropPrefab", go => go.AddComponent<DropEffectClass>());
			Host.RegisterPrefab("Prefab/AnimationPrefab/TouchTextPrefab", go => go.AddComponent<TouchTextAnimationClass>());
			Host.RegisterPrefab("Prefab/Sabao/SabaoRebirth", go => go.AddComponent<DestroyObjectClass>());
			Host.RegisterPrefab("Prefab/EffectPrefab/BossAnimePrefab2", go => go.AddComponent<BossAnimeEffectClass>());
			Host.RegisterPrefab("Prefab/EffectPrefab/BossAnimePrefab3", go => go.AddComponent<BossAnimeEffectClass>());
			// Five paths: the empty string gives plain AttackBall, and the others give
			// AttackBall_Red to AttackBall_Purple. The lambda does not use color, so all five get
			// the same builder.
			foreach (string color in new[] { "", "_Red", "_Green", "_Blue", "_Purple" })
				Host.RegisterPrefab("Prefab/EffectPrefab/LightBall/AttackBall" + color, go => go.AddComponent<LightBallClass>());
		}
	}
}
