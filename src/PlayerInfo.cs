/// <summary>
/// Holds a player's name, title, description and score.
/// </summary>
public class PlayerInfo{

	internal string Name {get; set; }

	internal string Title {get; set; }
	
	internal string Description {get; set; }

	internal long Score {get; set; }	
}
