/// <summary>
/// Short summary of a user's id, name, balance and VIP level.
/// </summary>
public class UserSummary {
	
	internal int Id {get; set; }
	
	internal string Name {get; set; }
	
	internal long Balance {get; set; }
	
	internal int Vip {get; set; }
}
