using UnityEngine;
using System;
using DOBraveTra2;

namespace Us.Mobile.CoreBase
{
	/// <summary>
	/// Tags a member with the HandlerType of update event it handles.
	/// </summary>
	class HandleUpdateEventAttribute : Attribute
	{

		public HandlerType EventType
		{
			get;set;
		}
	}
}
