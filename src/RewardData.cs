/// <summary>
/// Gold amounts for a reward and whether it was claimed.
/// </summary>
public class RewardData {

	internal long StartGold {
		get;
		set;
	}

	internal long EndGold {
		get;
		set;
	}

	internal long BonusGold {
		get;
		set;
	}

	internal long TotalGold {
		get;
		set;
	}

	internal bool IsClaimed {
		get;
		set;
	}

}
