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
		if (this.From != null && this.To != null)
		{
			for (Transform transform = this.From; transform != null; transform = transform.parent)
			{
				Camera_Orbit component = transform.GetComponent<Camera_Orbit>();
				if (component != null)
				{
					component.Reset();
					break;
				}
			}
			this.start = Time.timeSinceLevelLoad;
		}
		if (this.From != null)
		{
			base.transform.position = this.From.position;
			base.transform.rotation = this.From.rotation;
		}
	}

	private void LateUpdate()
	{
		if (this.From != null && this.To != null)
		{
			// Progress stays 0 for the first LatencyAmount of Duration, then reaches 1 linearly.
			// With Duration 2 and LatencyAmount 0.2, it is 0 until 0.4s and 0.5 at 1.2s.
			float num = Mathf.Min(1f, 1f / (1f - this.LatencyAmount) * Mathf.Max(0f, (Time.timeSinceLevelLoad - this.start) / this.Duration - this.LatencyAmount));
			// The exponent shrinks to 0 as num nears 1, so 0 and 1 are kept.
			num = Mathf.Pow(num, this.Power - this.Power * num);
			// Blending the offset from To keeps the end point on a moving target.
			base.transform.position = Vector3.Lerp(this.From.position - this.To.position, Vector3.zero, num) + this.To.position;
			base.transform.rotation = Quaternion.Slerp(this.From.rotation, this.To.rotation, num);
		}
	}
}
