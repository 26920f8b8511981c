/*
 * Drives the color and alpha of one tk2dSprite used as a screen overlay. The untimed methods set
 * an opaque black, white or red, or a clear white, at once. The timed overloads store a start
 * alpha, an end alpha and a frame count in fields, then restart the FadeAlpha coroutine, which
 * reads those fields each step. Every method first stops FadeAlpha by name, so a new fade or
 * colour always replaces one still running.
 */
using UnityEngine;
using System.Collections;

public class FadeUtil : MonoBehaviour {
	
	public tk2dSprite black;
	
	
	private float alphaFrom;
	private float alphaTo;
	/// <summary>
	/// Kept as a float so progress in FadeAlpha divides in floating point.
	/// </summary>
	private float timeInFrames;
	

	public void GoBlack(){
		StopCoroutine( "FadeAlpha" );
		
		black.color = new Color( 0,0,0, 1 );
		
	}
	
	public void GoWhite(){
		StopCoroutine( "FadeAlpha" );
		
		black.color = new Color( 1,1,1, 1 );
		
	}
	
	public void GoRed(){
		StopCoroutine( "FadeAlpha" );
		
		black.color = new Color( 1,0,0, 1 );
		
	}
		
	public void GoBlack( int theTimeInFrames ){
		
		StopCoroutine( "FadeAlpha" );
		
		black.color = new Color( 0,0,0, 0 );
		
		alphaFrom = 0;
		alphaTo = 1f;
		timeInFrames = theTimeInFrames;
		
		StartCoroutine( "FadeAlpha" );
		
	}
	
	public void GoWhite( int theTimeInFrames ){
		
		StopCoroutine( "FadeAlpha" );
		
		black.color = new Color( 1,1,1, 0 );
		
		alphaFrom = 0;
		alphaTo = 1f;
		timeInFrames = theTimeInFrames;
		
		StartCoroutine( "FadeAlpha" );
		
	}
	
	public void GoBack(){
		StopCoroutine( "FadeAlpha" );
		black.color = new Color( 1,1,1, 0 );
	}
	
	/// <summary>
	/// Keeps the sprite's current RGB and fades only alpha from 1 to 0.
	/// </summary>
	public void GoBack(  int theTimeInFrames  ){
		
		StopCoroutine( "FadeAlpha" );
		
		alphaFrom = 1f;
		alphaTo = 0f;
		timeInFrames = theTimeInFrames;
		
		StartCoroutine( "FadeAlpha" );
		
	}
	
	public void GoBack(  int theTimeInFrames, float theStartAlpha, float theEndAlpha ){
		
		StopCoroutine( "FadeAlpha" );
		
		alphaFrom = theStartAlpha;
		alphaTo = theEndAlpha;
		timeInFrames = theTimeInFrames;
		
		StartCoroutine( "FadeAlpha" );
		
	}
	
	IEnumerator FadeAlpha(){
		float currentAlpha = alphaFrom;
		// Runs timeInFrames + 1 steps so the last step reaches progress 1; with 30 frames, i goes
		// 0..30 and alpha ends exactly at alphaTo.
		for( float i = 0; i < timeInFrames + 1;i++ ){
			
			float progress = i/ timeInFrames;
			
			// Reads r, g, b back from the sprite, so only alpha changes during a fade.
			black.color = new Color( black.color.r , black.color.g , black.color.b , Mathf.Lerp( alphaFrom, alphaTo, progress ) );
			yield return new WaitForEndOfFrame();
		}

	}
}
