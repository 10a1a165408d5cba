/*
 * Declares a component whose Start method is empty, so it does nothing.
 */
using UnityEngine;

public class TestUniWebView : MonoBehaviour
{
    void Start()
    {
	}
}
