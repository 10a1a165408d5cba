/*
 * Declares a component whose only member is a static instance slot.
 */
using UnityEngine;

public class AdquotaManager : MonoBehaviour
{
    public static AdquotaManager instance;
}
