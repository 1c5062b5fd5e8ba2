using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A popup panel that is shown and hidden as a dialog.
/// </summary>
public class UIPopUp : MonoBehaviour
{
    public void ShowDialog()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Hides the dialog, then calls onHidden.
    /// </summary>
    public void HideDialog(UnityAction onHidden = null)
    {
        gameObject.SetActive(false);
        if (onHidden != null)
        {
            onHidden();
        }
    }
}
