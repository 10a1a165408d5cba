using UnityEngine;

/**
 * Sets the position of this object to (0,0,0) on Awake.
 * */
 
public class RepositionGameobjetToZero : MonoBehaviour
{
    /// <summary>
    /// Moves the object to the world origin when it wakes.
    /// </summary>
    void Awake()
    {
        this.gameObject.transform.position = Vector3.zero;
    }

}
