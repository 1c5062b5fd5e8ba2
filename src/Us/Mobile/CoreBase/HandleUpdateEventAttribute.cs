/*
 * Attribute that carries a HandlerType value in its settable EventType property.
 */
using UnityEngine;
using System;

namespace Us.Mobile.CoreBase
{
	class HandleUpdateEventAttribute : Attribute
	{

		public HandlerType EventType
		{
			get;set;
		}
	}
}
