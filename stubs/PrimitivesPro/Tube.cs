// Stand-in for PrimitivesPro's procedural Tube: keeps its slice angle and counts the geometry rebuilds; no mesh.
using UnityEngine;

namespace PrimitivesPro.GameObjects
{
	public class Tube : MonoBehaviour
	{
		public float slice = 360f;
		public int generated;

		public void GenerateGeometry() { generated++; }
	}
}
