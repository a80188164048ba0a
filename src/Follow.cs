/*
 * Each frame after updates, places this object between the tagged player socket and back, at
 * ratio.
 */
using UnityEngine;
public class Follow : MonoBehaviour
{
	private Transform front;

	public Transform back;

	public float ratio = 0.5f;

	private void Start()
	{
		front = GameObject.FindWithTag("PlayerPlaneSocket").transform;
	}

	private void LateUpdate()
	{
		transform.position = Vector3.Lerp(front.position, back.position, ratio);
	}
}
