/*
 * Drains a radial fill image over a set time, fading its colour from green to red, and hides
 * itself when the time runs out. StartTimer resets the fill and colour and shows the object. It
 * can also start a coroutine that plays one clock sound per whole second; calling it again stops
 * any earlier sound coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

	[SerializeField]
	private Image img_time;

    private float baseTime;
    private float count;
    private Color startColor = Color.green;
    private Color endColor = Color.red;

    private IEnumerator reRun_time;
    void Update()
    {
        if (count > 0)
        {
            count -= Time.deltaTime;
            if (count <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                img_time.fillAmount = count / baseTime;
                float t = (count / baseTime);
                img_time.fillAmount = t;
                // Lerp goes from red at t 0 to green at t 1; with baseTime 10 and count 2.5, the
                // fill is 0.25 and the colour lies a quarter of the way from red to green.
                img_time.color = Color.Lerp(endColor, startColor, t);
            }
        }
    }

    public void StartTimer(float time , bool isPlay=false)
    {
        if(time <= 0)
        {
            gameObject.SetActive(false);
            if (reRun_time != null)
            {
                StopCoroutine(reRun_time);
            }
        }
        else
        {
            this.baseTime = time;
            this.count = time;
            float t = (count / baseTime);
            img_time.fillAmount = t;
            img_time.color = Color.Lerp(endColor, startColor, t);
            // The object is activated before StartCoroutine runs, because Unity cannot start a
            // coroutine on an inactive object.
            gameObject.SetActive(true);
            if (reRun_time != null)
            {
                StopCoroutine(reRun_time);
            }
            reRun_time = rerun_CountDown((int)time);
            if (isPlay)
                StartCoroutine(reRun_time);
            
        }        
    }
    IEnumerator rerun_CountDown(int time)
    {
        // With time 8, steps 0 to 2 play clockTick and the last five play clockhurry; a time of 5
        // or less plays only clockhurry.
        for (int i = 0; i < time; i++)
        {
            if (i < time - 5)
                SoundControl.instance.PlaySound("clockTick", false);
            else
                SoundControl.instance.PlaySound("clockhurry", false);
            yield return new WaitForSeconds(1);
        }
    }
}
