/*
 * Shows a countdown slider above an item. InitTimer sets the durations and the item to report to,
 * and StartTimer waits PreShowTime before fading the bar in and counting down. When time runs out,
 * the item's TimerEnded is called and the timer object is deactivated. The init methods and the
 * countdown coroutine share RemainingTime, InitialTimerTime and the caller item.
 */
using UnityEngine;
using System.Collections;

public class DragTimer : MonoBehaviour
{

    public float PreShowTime;
    public float InitialTimerTime;
    private float RemainingTime;

    private Item itemObjectCaller = null;
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void StartTimer()
    {
        StartCoroutine(WaitPreShowTime());
    }
    public IEnumerator WaitPreShowTime()
    {
        yield return new WaitForSeconds(PreShowTime);
        ShowTimer();
        StartCoroutine("ReduceTimerTime");
    }

    public void DestroyTimer()
    {
        gameObject.SetActive(false);
    }
    public void InitTimer(Item targetItem)
    {
        itemObjectCaller = targetItem;
        // Both values start equal, so the countdown begins from a full bar.
        GetComponent<DragTimer>().RemainingTime = InitialTimerTime;
        GetComponent<DragTimer>().StartTimer();
        // Makes the sprites invisible at once; WaitPreShowTime only fades them in after
        // PreShowTime, so the bar stays hidden for that delay.
        GetComponent<DragTimer>().HideTimer();

        transform.parent = targetItem.transform;
        transform.localScale = new Vector3(1, 1, 1);
        // Attaches the timer to the item at unit scale, 150 units above its pivot in the item's
        // local space.
        transform.localPosition = new Vector3(0, 150, 0);
    }

    /// <summary>
    /// Reactivates a timer with a new duration. Unlike the other overload, it neither reparents nor
    /// hides the sprites first.
    /// </summary>
    public void InitTimer(Item callerItem, float TimerSeconds)
    {
        gameObject.SetActive(true);
        itemObjectCaller = callerItem;
        InitialTimerTime = TimerSeconds;
        RemainingTime = TimerSeconds;

        StartTimer();
    }

    public void HideTimer()
    {
        UISprite[] childSprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in childSprites)
        {
            // A zero duration sets alpha 0 immediately.
            TweenAlpha.Begin(sprite.gameObject, 0, 0);
        }
    }

    public void ShowTimer()
    {
        UISprite[] childSprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in childSprites)
        {
            TweenAlpha.Begin(sprite.gameObject, 0.1f, 0.5f);
        }
    }

    public IEnumerator ReduceTimerTime()
    {
        while (RemainingTime > 0)
        {
            // Removes 0.05 per 0.1 s wait, so the bar drains at about half real time: an
            // InitialTimerTime of 3 takes 60 steps, roughly 6 seconds. A zero time skips the loop
            // entirely, because RemainingTime starts equal to it.
            RemainingTime -= 0.05f;
            GetComponent<UISlider>().value = RemainingTime / InitialTimerTime;
            // Colour bands by the fraction left: above 0.66 is blue, above 0.33 is yellow, and the
            // rest is red.
            if (GetComponent<UISlider>().value > 0.66f)
            {
                GetComponent<UISlider>().foregroundWidget.color = ColorManager.defenseBlue;
            }
            else if (GetComponent<UISlider>().value > 0.33f)
            {
                GetComponent<UISlider>().foregroundWidget.color = ColorManager.yellowColor;
            }
            else
            {
                GetComponent<UISlider>().foregroundWidget.color = ColorManager.redColor;
            }

            yield return new WaitForSeconds(0.1f);
        }

        // itemObjectCaller is only set by InitTimer, so a timer started another way would have no
        // item to notify here.
        itemObjectCaller.TimerEnded();
        DestroyTimer();
    }
}
