/// <summary>
/// A room's stake: its mark, the gold it needs, its condition, its players and whether it is the
/// suggested one.
/// </summary>
public class RewardData {

	internal long Mark {
		get;
		set;
	}

	internal long MinGold {
		get;
		set;
	}

	internal long Condition {
		get;
		set;
	}

	internal long CurrentPlayers {
		get;
		set;
	}

	internal bool IsSuggested {
		get;
		set;
	}

}
