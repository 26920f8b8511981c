/*
 * Holds textures and audio clips assigned in the inspector: HUD icons, dialog sounds, a low-health
 * beep and a powerup pickup sound.
 */
using UnityEngine;

public class AssetContainer : MonoBehaviour {
	public Texture HPIcon;
	public Texture GrenadesIcon;
	public Texture GoldIcon;
	public Texture NextDialogIcon;
	public Texture SoulStoneIcon;
	public AudioClip DialogStart;
	public AudioClip DialogEnd;
	public AudioClip DialogNext;
	public AudioClip HpWarningBeep;
	public AudioClip takePowerupSound;
}
