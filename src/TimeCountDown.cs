/*
 * Runs a visible seconds countdown. StartCountDown arms it and shows the object. Update then
 * lowers RemainingTime each frame and writes the whole seconds to txt_time. It speeds up the
 * animTime animation once five or fewer seconds remain. At zero it fires the stored callback once
 * and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TimeCountDown : MonoBehaviour {

	[SerializeField]
	private Text txt_time;
		
	[SerializeField]
	private Spine.Unity.SkeletonGraphic animTime;
		
	public float RemainingTime{ get; set;	}

	public int DisplayedSeconds {
		get; set;
	}

    private bool isFastClock = false;

    private float startFlag = 0.2f;
    private bool hasFastFlag = true;
    private UnityAction callBack;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (DisplayedSeconds > 0) {
			// Normal mode drains 0.8 per real second, so a 10 second countdown takes 12.5 real
			// seconds; fast mode runs at real time.
			this.RemainingTime -= Time.deltaTime * (isFastClock ? 1 : 0.8f);
			DisplayedSeconds = (int)this.RemainingTime;
			txt_time.text = DisplayedSeconds + "";
			if (hasFastFlag && DisplayedSeconds <= 5)
            {
                setAnimTimeSpeed(startFlag * 3);
                hasFastFlag = false;
            }
		} else {
            // The callback is cleared after it runs, so it fires only once per arming.
            if(callBack != null)
            {
                callBack();
                callBack = null;
            }
			gameObject.SetActive (false);
		}
	}

	public void StartCountDown(float timeWait, bool isFastClock = false, UnityAction callBack = null)
    {
        this.isFastClock = isFastClock;

        // A null argument keeps any callback that is already pending.
        if (callBack != null)
            this.callBack = callBack;

        if (timeWait > 0)
        {
            
            gameObject.SetActive(true);

            if(timeWait <= 5)
            {
                setAnimTimeSpeed(startFlag * 3);
                hasFastFlag = false;
            }
            else
            {
                setAnimTimeSpeed(startFlag);
                hasFastFlag = true;
            }

        }
        else
        {
            gameObject.SetActive(false);
        }

        RemainingTime = timeWait;
        // For a timeWait between 0 and 1 the display starts at 0, so the next Update fires the
        // callback and hides the object at once.
        DisplayedSeconds = (int)timeWait;
    }
    void setAnimTimeSpeed(float speed)
    {
        if(animTime != null)
        {
            animTime.timeScale = speed;
        }
    }
}
