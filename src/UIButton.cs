using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A button on any object: a click runs _onClick while the button is enabled.
/// </summary>
public class UIButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent _onClick = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (enabled)
        {
            _onClick.Invoke();
        }
    }
}
