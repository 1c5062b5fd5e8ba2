// Stand-in for the Unity engine (not rebuilt): the UI components. They keep their state and fire
// their events; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour { }

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => (RectTransform)transform;
		public virtual void SetNativeSize() { }
		/// <summary>
		/// This stub sets color.a at once and ignores duration, unlike Unity, which fades the
		/// renderer's alpha over time and leaves color unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
	}

	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize = 14;
		public Font font;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		/// <summary>
		/// This stub estimates width from the character count (10 characters at size 14 give 70),
		/// unlike Unity, which measures with the font.
		/// </summary>
		public float preferredWidth => m_Text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize;
	}
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public float fillAmount = 1f;
		public bool preserveAspect;
		public Type type;
		public enum Type { Simple, Sliced, Tiled, Filled }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public bool IsInteractable() => interactable && isActiveAndEnabled;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData)
		{
			if (IsInteractable()) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		[SerializeField] private bool m_IsOn;
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && group != null) group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsInteractable()) return;
			if (group != null && m_IsOn && !group.allowSwitchOff) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		private readonly System.Collections.Generic.List<Toggle> on = new System.Collections.Generic.List<Toggle>();
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in on.ToArray()) if (t != toggle) t.isOn = false;
			on.Clear();
			on.Add(toggle);
		}
		public void SetAllTogglesOff()
		{
			foreach (Toggle t in on.ToArray()) t.isOn = false;
			on.Clear();
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] private string m_Text = "";
		public int characterLimit;
		public ContentType contentType;
		public Graphic placeholder;
		public Text textComponent;
		/// <summary>
		/// This is always false in this stub, unlike Unity, which reports whether the field has
		/// focus.
		/// </summary>
		public bool isFocused => false;
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
		public void ActivateInputField() { }
		public void DeactivateInputField() { }
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
		[SerializeField] private bool m_WholeNumbers;
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }
		public float normalizedValue => m_MaxValue == m_MinValue ? 0 : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue);
		private void Set(float v)
		{
			v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) v = Mathf.RoundToInt(v);
			if (v == m_Value) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 normalizedPosition;
		public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition = new Vector2(normalizedPosition.x, value); } }
		public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition = new Vector2(value, normalizedPosition.y); } }
		public Vector2 velocity;
		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class Mask : UIBehaviour { }
	public class Outline : UIBehaviour { }
	public class Shadow : UIBehaviour { }
	public class ContentSizeFitter : UIBehaviour { }
	public class LayoutElement : UIBehaviour { }
	public class HorizontalLayoutGroup : UIBehaviour { }
	public class VerticalLayoutGroup : UIBehaviour { }

	public static class LayoutUtility
	{
		/// <summary>
		/// This stub reads only a Text's estimate or sizeDelta, unlike Unity, which asks every
		/// layout element on the object.
		/// </summary>
		public static float GetPreferredWidth(RectTransform rect)
		{
			Text t = rect.GetComponent<Text>();
			return t != null ? t.preferredWidth : rect.sizeDelta.x;
		}
		public static float GetPreferredHeight(RectTransform rect)
		{
			Text t = rect.GetComponent<Text>();
			return t != null ? t.preferredHeight : rect.sizeDelta.y;
		}
	}
}
