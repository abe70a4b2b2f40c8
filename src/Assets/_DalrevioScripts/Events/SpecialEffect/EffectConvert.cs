/// <summary>
/// キャラクター効果の種類(appendix.effect_conditionのキー)
/// </summary>
public class EffectConvert {
	/// <summary>
	/// Keyed to SpecialEffectManager's magician constant, so the two always agree.
	/// </summary>
	public const int MAGIC = SpecialEffectManager.EFFECT_MAGICIAN;
}
