public class Item_SuperBlueBoost : Item_Booster
{
    /// <summary>
    /// Only usable before the run has covered any distance.
    /// </summary>
    public override bool CanUse {
        get {
            return base.CanUse &&
                Mission.Instance.CurrentDistance <= 0;
        }
    }

	/// <summary>
	/// Reports the flame ratio only while the player is at SuperBlue ignition; any other level
	/// reads as zero.
	/// </summary>
	public override float CurrentProgress {
		get {
			if (Player.Instance && Player.Instance.IgnitionLevel == FlamePowerup.Level.SuperBlue)
				return Player.Instance.FlamePowerup.FlameRatio;
			return 0f;
		}
	}

    /// <summary>
    /// Igniting on Awake assumes Player.Instance already exists when this item is created.
    /// </summary>
    protected override void Awake () {
        base.Awake();
        Player.Instance.Ignite(FlamePowerup.Level.SuperBlue);
    }
}
