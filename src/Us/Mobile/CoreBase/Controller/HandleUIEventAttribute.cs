/*
 * An attribute that carries a handler type and class ID, both set as named properties.
 */
using System;

namespace Us.Mobile.CoreBase.Controller
{
	#region HandleEventAttribute handler attribute
	class HandleUIEventAttribute : System.Attribute
	{
		public HandleUIEventAttribute()
		{
		}

		public HandlerType EventType {set; get;}

		public int classID {set; get;}
	}
	#endregion
}
