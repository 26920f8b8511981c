/*
 * Flashes a tk2dSprite by blending its colour from a start colour to an end colour over a duration
 * in real time, so the flash still runs while time scale is 0. While a flash is busy, new requests
 * are ignored rather than restarting it. setup gives the MeshRenderer a copy of its material using
 * the flashing shader, and in Start an assigned addMaterial replaces that copy because it is
 * applied afterwards.
 */
using UnityEngine;
using System.Collections;

public class SpriteFlasher : MonoBehaviour 
{

	
	// ATTRIBUTES
	tk2dSprite sprite;
	public Material addMaterial;
	public Color defaultColor = Color.black;
	Color startColor = Color.white;
	Color endColor = Color.black;
	float flashDuration;
	bool isBusy;

	// PUBLIC PROPERTIES
	public bool IsBusy { get { return isBusy; } }
	
	// UNITY
	void Start()
	{
		StartCoroutine(Setup());
		setup();
		
		if (addMaterial != null && renderer != null)
		{
			renderer.material = addMaterial;
		}
			
	}
	
	IEnumerator Setup()
	{
		yield return new WaitForEndOfFrame();
	}
	
	void setup ()
	{
		sprite = gameObject.GetComponent<tk2dSprite>();
		
		if (sprite != null)
		{
			// ignoreMaterialChange is set before the renderer's material is swapped below.
			sprite.ignoreMaterialChange = true;
			sprite.color = defaultColor;
		}
		
		MeshRenderer r = gameObject.GetComponent<MeshRenderer>();

		if (r != null)
		{
			// Copying the material keeps the shader change off the shared original.
			Material newMaterial = new Material(r.materials[0]);
			
			//ApplyingShader to the new Material
			newMaterial.shader = CoreSystems.FlashingSpriteShader;
			r.materials[0] = newMaterial;
			r.material = newMaterial;
		}

	}
	
	public void FlashWhite(float duration)
	{
		if (!isBusy)
		{
			isBusy = true;
			startColor = Color.white;
			// Plain flashes and single-colour flashes fade back to defaultColor.
			endColor = defaultColor;
			flashDuration = duration;
			StopCoroutine("Flash");
			StartCoroutine("Flash");
		}
	}
	
	public void FlashColor(Color start, float duration)
	{
		if (!isBusy)
		{
			isBusy = true;
			startColor = start;
			endColor = defaultColor;
			flashDuration = duration;
			StopCoroutine("Flash");
			StartCoroutine("Flash");
		}
	}
	
		
	public void FlashColor(Color start, Color end, float duration)
	{
		if (!isBusy)
		{
			isBusy = true;
			startColor = start;
			endColor = end;
			flashDuration = duration;
			StopCoroutine("Flash");
			StartCoroutine("Flash");
		}
	}
	
	IEnumerator Flash()
	{
		if(sprite == null)
		{
			setup();
		}
		
		// Real time is used so the flash is unaffected by Time.timeScale.
		float start = Time.realtimeSinceStartup;
		float counter = 0;
		while (counter < flashDuration)
		{
			counter = (Time.realtimeSinceStartup - start);
			if (sprite != null)
				sprite.color = Color.Lerp(startColor, endColor, counter/flashDuration);
			yield return new WaitForEndOfFrame();
		}
		
		// The final colour is set exactly, since the last frame's fraction may fall short of 1.
		if (sprite != null)
			sprite.color = endColor;
		isBusy = false;
	}
	
	/// <summary>
	/// Deactivation stops the flash, so it ends here at its end colour.
	/// </summary>
	void OnDisable()
	{
		if (isBusy && sprite != null)
			sprite.color = endColor;
		isBusy = false;
	}
}
