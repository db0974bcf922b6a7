// Stand-in for the engine's standard-asset camera script SmoothFollow: each LateUpdate the camera
// stays `distance` behind its target and `height` above it.
using UnityEngine;

public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public float distance = 10, height = 5;

	void LateUpdate ()
	{
		transform.position = target.position - target.TransformDirection (Vector3.forward) * distance + Vector3.up * height;
	}
}
