/// <summary>
/// The tutorial's stages, in the order they are played.
/// </summary>
public class Tutorial {
	public enum TutorialStage {
		MissileAttackStage1,
		GunAttackStage,
		MissileDefenceStage,
		GunDefenceStage,
		AutoPilotEngaged,
		PressAbilityButton,
		Boss
	}
}
