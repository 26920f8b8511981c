/*
 * Cycles the tk2dSprite's alpha along a sine wave between lowerRange and upperRange, keeping the
 * RGB captured at Start.
 */
using UnityEngine;

public class PulsatingAlpha : MonoBehaviour
{
	tk2dSprite sprite;
	public float lowerRange;
	public float upperRange;
	public float speed;
	float counter;
	
	public Color originalColor;
	
	void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		originalColor = sprite.color;
	}
	
	void Update ()
	{
		counter += speed * Time.deltaTime;
		// Wrapping at 2π keeps the phase bounded without changing the sine value.
		counter = counter % (Mathf.PI*2f);
		
		sprite.color = new Color(originalColor.r, originalColor.g, originalColor.b, lowerRange + (upperRange - lowerRange)*((1f+Mathf.Sin(counter))/2f));
	}
}
