/*
 * Shows the chat history kept in GameControl's shared list as rows in a scroll view, and adds a
 * row only for each entry that is not yet on screen. numberMessage counts the list entries that
 * already have a row. ResetHistory runs at Start and on every chat event. After each run,
 * MoveToBottom scrolls the view to the bottom and removes the oldest chat row once the count
 * passes maxMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HistoryMessage : MonoBehaviour
{
	private void Awake()
	{
		this.scrollRect = base.GetComponent<ScrollRect>();
	}

	private void Start()
	{
		EventExtensions.Subscribe(this, ChatEventType.ON_CHAT, delegate(Component a, object b)
		{
			this.ResetHistory();
		});
		this.ResetHistory();
	}

	private void ResetHistory()
	{
		List<object[]> historyChat = GameControl.instance.historyChat;
		// The loop starts at numberMessage, so a repeated call adds rows only for entries appended
		// since the last call. Each entry holds four strings, an int and an int array, in that
		// order.
		for (;this.numberMessage < historyChat.Count;this.numberMessage++)
		{
			object[] array=historyChat[this.numberMessage];
			string text = (string)array[0];
			string text2 = (string)array[1];
			string text3 = (string)array[2];
			string title = (string)array[3];
			int num = (int)array[4];
			int[] cards = (int[])array[5];
			GameObject gameObject;
			// A nonzero amount builds a winner row and zero builds a plain chat row.
			if (num != 0)
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.winnerMessObj);
				gameObject.transform.SetParent(this.historyScrollView.transform);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				Vector3 localPosition = gameObject.transform.localPosition;
				localPosition.z = 0f;
				gameObject.transform.localPosition = localPosition;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("[");
				stringBuilder.Append(text2);
				stringBuilder.Append("] ");
				stringBuilder.Append(text);
				stringBuilder.Append(GameBootstrap.Localization.Translate("poker_thong_bao_chien_thang"));
				stringBuilder.Append("$");
				stringBuilder.Append(num.ToString());
				// Only the first card value decides which localized suffix follows the amount.
				if (cards[0] != 0)
				{
					stringBuilder.Append(GameBootstrap.Localization.Translate("poker_thong_bao_chien_thang_2"));
					stringBuilder.Append(text3);
				}
				else
				{
					stringBuilder.Append(GameBootstrap.Localization.Translate("poker_thong_bao_chien_thang_3"));
				}
				gameObject.GetComponent<MessWinEntity>().ShowCardImages(cards);
				gameObject.GetComponent<MessWinEntity>().SetWinText(stringBuilder.ToString());
			}
			else
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.messageobj);
				gameObject.transform.SetParent(this.historyScrollView.transform);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				Vector3 localPosition2 = gameObject.transform.localPosition;
				localPosition2.z = 0f;
				gameObject.transform.localPosition = localPosition2;
				ChatHistoryEntity chatHistoryEntity = gameObject.GetComponent<ChatHistoryEntity>();
				if (chatHistoryEntity != null)
				{
					StringBuilder stringBuilder2 = new StringBuilder();
					stringBuilder2.Append("[");
					stringBuilder2.Append(text2);
					stringBuilder2.Append("] ");
					stringBuilder2.Append(text);
					stringBuilder2.Append(": ");
					if (!string.IsNullOrEmpty(text3))
					{
						stringBuilder2.Append(text3);
						chatHistoryEntity.SetMessage(stringBuilder2.ToString(), string.Empty);
					}
					else
					{
						// When the message text is empty, the title must have at least two
						// characters, because it is passed on without its first two.
						chatHistoryEntity.SetMessage(stringBuilder2.ToString(), title.Substring(2));
					}
				}
			}
		}
		this.scrollRect.normalizedPosition = new Vector2(0f, 0f);
		// The scroll to the bottom is done again in MoveToBottom after 0.1 seconds, and that call
		// also trims the history.
		base.Invoke("MoveToBottom", 0.1f);
	}

	private void MoveToBottom()
	{
		this.scrollRect.normalizedPosition = new Vector2(0f, 0f);
		// Each call removes at most one row, so with maxMessage at 20 and 23 rows, one call brings
		// the count to 22. Decrementing numberMessage together with RemoveAt(0) keeps the resume
		// index in step with the shortened list. Only rows that carry a ChatHistoryEntity are
		// found here.
		if (this.numberMessage > this.maxMessage)
		{
			ChatHistoryEntity[] componentsInChildren = this.historyScrollView.GetComponentsInChildren<ChatHistoryEntity>();
			if (componentsInChildren.Length > 0)
			{
				this.numberMessage--;
				GameControl.instance.historyChat.RemoveAt(0);
				UnityEngine.Object.Destroy(componentsInChildren[0].gameObject);
			}
		}
	}

	[SerializeField]
	private GameObject historyScrollView;

	[SerializeField]
	private GameObject messageobj;

	[SerializeField]
	private GameObject winnerMessObj;

	private int numberMessage = 0;

	[SerializeField]
	private ScrollRect scrollRect;

	private int maxMessage = 20;
}
