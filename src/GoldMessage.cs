/// <summary>
/// Holds one gold message: id, amount, sender, content, date text, read flag.
/// </summary>
public class GoldMessage {
	
	internal int Id {get; set; }
	
	internal long Gold {get; set; }

	internal string Sender {get; set; }

	internal string Content {get; set; }

	internal string Date {get; set; }

	internal bool IsRead {get; set; }
}
