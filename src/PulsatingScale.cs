/*
 * Pulses x and y scale with a cosine between baseScale minus pulseScale and baseScale plus
 * pulseScale, with z held at 1.
 */
using UnityEngine;

public class PulsatingScale : MonoBehaviour
{
	float counter;
	public float frequency;
	public float baseScale;
	public float pulseScale;
	
	void Update ()
	{
		counter += frequency * Time.deltaTime;
		counter = counter % (Mathf.PI*2f);

		transform.localScale = new Vector3(baseScale + pulseScale * Mathf.Cos(counter), baseScale + pulseScale * Mathf.Cos(counter), 1f);
	}
}
