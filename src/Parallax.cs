/*
 * Scrolls two child textures endlessly in one horizontal direction. Each frame moves both, and
 * when one passes the texture width it is moved to one width behind the other, so the pair tiles
 * without a gap.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	
	public bool right_;
	public float speed_;
	
	[HideInInspector] public GameObject parallax_1_;
	[HideInInspector] public GameObject parallax_2_;
	[HideInInspector] public Vector3 direction_;
	[HideInInspector] public float limit_;
	
	// Use this for initialization
	public void Start () {
		
		// At least two children are required; the first two are the scrolled tiles.
		parallax_1_ = transform.GetChild(0).gameObject;
		parallax_2_ = transform.GetChild(1).gameObject;
		
		if (right_)
			direction_ = Vector3.right;
		else
			direction_ = Vector3.left;

		// The first texture's width is the wrap distance for both tiles.
		limit_ = parallax_1_.GetComponent<UITexture> ().mainTexture.width;

	}
	
	public void Update() {
		
		// Vector3.Lerp clamps t to 1, so each tile moves speed_*deltaTime units per frame, at most
		// one. For example, speed 30 at 0.02 s gives 0.6 units.
		parallax_1_.transform.localPosition = Vector3.Lerp(parallax_1_.transform.localPosition, parallax_1_.transform.localPosition + direction_, speed_ * Time.deltaTime);
		parallax_2_.transform.localPosition = Vector3.Lerp(parallax_2_.transform.localPosition, parallax_2_.transform.localPosition + direction_, speed_ * Time.deltaTime);

		if (right_)
		{
			if (parallax_1_.transform.localPosition.x >= limit_)
			{
				// With limit 1024 and tile 2 at 3, tile 1 jumps to -1021. Y and z are reset to 0,
				// and the else-if lets only one tile wrap per frame.
				parallax_1_.transform.localPosition = new Vector3(parallax_2_.transform.localPosition.x - limit_, 0);
			}
			else if (parallax_2_.transform.localPosition.x >= limit_)
			{
				parallax_2_.transform.localPosition = new Vector3(parallax_1_.transform.localPosition.x - limit_, 0);
			}
		}
		else
		{
			if (parallax_1_.transform.localPosition.x <= -limit_)
			{
				parallax_1_.transform.localPosition = new Vector3(parallax_2_.transform.localPosition.x + limit_, 0);
			}
			else if (parallax_2_.transform.localPosition.x <= -limit_)
			{
				parallax_2_.transform.localPosition = new Vector3(parallax_1_.transform.localPosition.x + limit_, 0);
			}
		}
	}
	
}
