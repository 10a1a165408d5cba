/*
 * Declares an empty component class with no fields, methods or behavior.
 */
using UnityEngine;
using Parse;

public class MatchTutorialManager : MonoBehaviour {


}
