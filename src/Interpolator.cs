/*
 * Moves this object from From's pose to To's pose over Duration seconds. Start snaps it to From
 * and resets the first Camera_Orbit found on From or its parents. LateUpdate then eases position
 * and rotation by a shaped progress value.
 */
using UnityEngine;
public class Interpolator : MonoBehaviour
{
	public Transform From;

	public Transform To;

	public float Duration;

	public float LatencyAmount;

	public float Power = 1f;

	private float start = float.PositiveInfinity;

	public void Start()
	{
		if (From != null && To != null)
		{
			for (Transform current = From; current != null; current = current.parent)
			{
				Camera_Orbit cameraOrbit = current.GetComponent<Camera_Orbit>();
				if (cameraOrbit != null)
				{
					cameraOrbit.Reset();
					break;
				}
			}
			start = Time.timeSinceLevelLoad;
		}
		if (From != null)
		{
			transform.position = From.position;
			transform.rotation = From.rotation;
		}
	}

	private void LateUpdate()
	{
		if (From != null && To != null)
		{
			// Example: with Duration 2 and LatencyAmount 0.2, progress stays 0 until 0.4 s,
			// reaches (0.6 - 0.2) / 0.8 = 0.5 at 1.2 s, and stays 1 from 2 s on.
			float progress = Mathf.Min(1f, 1f / (1f - LatencyAmount) * Mathf.Max(0f, (Time.timeSinceLevelLoad - start) / Duration - LatencyAmount));
			// The exponent shrinks to 0 as progress nears 1, so 0 and 1 are kept.
			progress = Mathf.Pow(progress, Power - Power * progress);
			// The offset from To shrinks to zero and is added back to To's current position, so a
			// moving To is still reached.
			transform.position = Vector3.Lerp(From.position - To.position, Vector3.zero, progress) + To.position;
			transform.rotation = Quaternion.Slerp(From.rotation, To.rotation, progress);
		}
	}
}
