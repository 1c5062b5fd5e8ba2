/*
 * Holds one gold transaction; its Date setter turns a millisecond timestamp string into
 * day/month/year text.
 */
using System;

public class GoldTransaction {


	internal int Id { get; set; }

	internal int Vip { get; set; }

	internal string Sender { get; set; }

	internal string Message { get; set; }

	internal bool IsRead { get; set; }

	string createDate;
	internal string Date {
		get { 
			return createDate; 
		}
		set {
			// Value is milliseconds since 1970-01-01, e.g. "86400000" gives 02/01/1970 before the
			// local offset; only the text is kept.
			double timeS =  double.Parse(value);
			var dtDateTime = new DateTime(1970,1,1);
			dtDateTime = dtDateTime.AddMilliseconds( timeS).ToLocalTime();
			createDate = dtDateTime.ToString ("dd/MM/yyyy");
		}
	}
}
