/*
 * Replays the sprite animation on this object at random intervals for as long as it lives. Start
 * launches an endless coroutine that restarts the animation and then waits.
 */
using UnityEngine;
using System.Collections;

public class BallShine : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        StartShine();
    }

    public void StartShine()
    {
        StartCoroutine(OnStartShine());


    }

    IEnumerator OnStartShine()
    {
        while(true)
        {
            StartCoroutine(OnShine());
            // The wait is drawn anew each pass, so the gaps between shines vary from 3 to 200
            // seconds.
            yield return new WaitForSeconds(Random.Range(3f,200f));
        }
    }
    IEnumerator OnShine()
    {
        GetComponent<UISpriteAnimation>().enabled = true;
        GetComponent<UISpriteAnimation>().Reset();
        yield return new WaitForSeconds(0.4f);
    }
}
