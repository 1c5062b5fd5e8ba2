/*
 * Unity component that sets the Text on its own GameObject to the translation of its serialized
 * key. It subscribes to the EventHub APP group in Start and translates once there, retranslates
 * when a LangChanged message arrives, and unsubscribes in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LangLocalize : MonoBehaviour, ILocalizable
{
    [SerializeField]
    private String key;
		
	public String Key
	{
		get{
			return key;
		}
		set{
			key = value;
		}
	}
			
	void Awake()
	{
     }
		
	void Start()
	{
		EventHub.Instance.Subscribe(EventGroup.APP, this);
		UpdateText();
	}
	
	private void UpdateText()
	{
		Text txt	= GetComponent<Text>();
		
		// Without a Text component on the same GameObject, the key is ignored and nothing is set.
		if (txt != null)
		{
			txt.text	= GameBootstrap.Localization.Translate(key);
		}
	}
	
	public void HandleEvent(EventGroup group, AppMessage message, System.Object data)
	{	
		if(group == EventGroup.APP)															
		{
			HandleLangChanged(message, data);	
			return;										
		}																
	}
	
	public void HandleLangChanged(AppMessage message, System.Object data)					
	{																
		if(message == AppMessage.LangChanged)						
		{															
			// The data must box an int or this cast throws; only the value 1 triggers a refresh.
			int value = (int)data;									
			if(value == 1)										
			{														
				UpdateText();											
			}														
		}															
	}

    void OnDestroy()
    {
		EventHub.Instance.Unsubscribe(EventGroup.APP, this);
    }

    IEnumerator UnsubscribeRoutine()
    {
        EventHub.Instance.Unsubscribe(EventGroup.APP, this);
        yield return null;
    }
}
