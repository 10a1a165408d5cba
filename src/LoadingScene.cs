/*
 * Loads the scene at build index 1 as soon as this starts.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour
{
    void Start()
    {
        Application.LoadLevel(1);
    }
}
