/// <summary>
/// SendMessage("PlaySE", …)で送るSE番号
/// </summary>
public class SE_Counter {
	public class battle_prepare_SE {
		/// <summary>
		/// Each constant here is an alias for an AudioController SE number, so they change if
		/// AudioController's values change.
		/// </summary>
		public const int battle_prepare = AudioController.SE_CARD_DEAL;
	}

	public class getcard_SE {
		public const int card_flip = AudioController.SE_CARD_BLOW;
	}

	public class scratch_SE {
		public const int scratch = AudioController.SE_DAMAGE;
	}
}
