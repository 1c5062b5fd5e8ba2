/*
 * Shows the on sprite when clicked and switches back to the off sprite one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeIconWhenClick : MonoBehaviour
{
    [SerializeField]
    private Sprite onIcon;
    [SerializeField]
    private Sprite offIcon;
    [SerializeField]
    private Image myImage;

    private void ChangeIconTurnOn()
    {
        myImage.sprite = onIcon;
    }

    private void ChangeIconTurnOff()
    {
        myImage.sprite = offIcon;
    }

    public void OnClick()
    {
        ChangeIconTurnOn();
        // Invoke looks the method up by its string name, so renaming ChangeIconTurnOff stops the
        // revert.
        Invoke("ChangeIconTurnOff", 1f);
    }
}
