/// <summary>
/// One ranking row: category, rank, name, avatar and Facebook ids, level, score, and self and
/// expert flags.
/// </summary>
public class RankEntry {

	internal int CategoryIndex {get; set; }

	internal int Rank {get; set; }

	internal string Name {get; set; }

	internal int AvatarId {get; set; }

	internal string FacebookId {get; set; }

	internal int Level {get; set; }

	internal int Score {get; set; }

	internal bool IsMe{ get; set;}

	internal bool IsExpert{ get; set;}
}
