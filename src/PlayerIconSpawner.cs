using UnityEngine;

/// <summary>
/// Marks a slot in the formation: which alignment color it holds and which team.
/// </summary>
public class PlayerIconSpawner: MonoBehaviour 
{
    public ItemColor itemColor;
    public bool MyTeam;
    // Use this for initialization
    void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
