using UnityEngine;

/// <summary>
/// Shows a creature through its animated sprite: facing from the motor, idle/walk/jump clips, and
/// the hurt and swing cycles, which hold HurtLock / SwingLock while their clip plays and then call
/// back the creature (HurtAnimationComplete) and its weapons (AttackAnimationComplete).
/// </summary>
public class CharacterAnimator : MonoBehaviour {
	public int xDir = 1;
	public tk2dAnimatedSprite animatedSprite;
	public GameObject spriteFlasher;   // the object carrying the sprite's SpriteFlasher
	public string idleClip = "Idle";
	public string walkClip = "Walk";
	public string jumpClip = "Jump";
	public string hurtClip = "Hurt";
	public string swingClip = "Attack";

	public bool HurtLock { get; private set; }
	public bool SwingLock { get; private set; }

	[System.NonSerialized] string motionClip;
	[System.NonSerialized] string customClip;
	[System.NonSerialized] bool customLock;
	CharacterMotor motor;

	/// <summary>The sprite (Creature sets it; else the first one below) with its flasher.</summary>
	tk2dAnimatedSprite Sprite() {
		if (animatedSprite == null) animatedSprite = gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
		if (animatedSprite != null && spriteFlasher == null) {
			spriteFlasher = animatedSprite.gameObject;
			if (spriteFlasher.GetComponent<SpriteFlasher>() == null) spriteFlasher.AddComponent<SpriteFlasher>();
		}
		return animatedSprite;
	}

	void Play(string clip) {
		if (Sprite() != null) animatedSprite.Play(clip);
	}

	bool Playing(string clip) {
		return Sprite() != null && animatedSprite.IsPlaying(clip);
	}

	public void SetVisible(bool v) {
		if (Sprite() != null && animatedSprite.renderer != null) animatedSprite.renderer.enabled = v;
	}

	public void QuickFlash(Color color, float duration) {
		if (Sprite() != null) spriteFlasher.GetComponent<SpriteFlasher>().FlashColor(color, duration);
	}

	/// <summary>A hurt ends a running swing at once, so the weapons still get their callback.</summary>
	public void WasHurt() {
		HurtLock = true;
		if (SwingLock) EndSwing();
		Play(hurtClip);
	}

	public void StartSwing() {
		SwingLock = true;
		customLock = false;
		Play(swingClip);
	}

	void EndSwing() {
		SwingLock = false;
		SendMessage("AttackAnimationComplete", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>With lockUntilDone the movement clips wait until this one has played.</summary>
	public void PlayCustomClip(string clip, bool lockUntilDone) {
		if (HurtLock) return;
		customClip = clip;
		customLock = lockUntilDone;
		Play(clip);
	}

	void Update() {
		if (motor == null) motor = GetComponent<CharacterMotor>();
		if (motor != null && motor.lastMoveDirectionX != 0) xDir = motor.lastMoveDirectionX > 0 ? 1 : -1;
		tk2dAnimatedSprite s = Sprite();
		if (s != null) {
			// The art faces left (LedgeSensorsModule puts "forward" on local -x), so right is -1.
			Vector3 scale = s.transform.localScale;
			scale.x = -xDir;
			s.transform.localScale = scale;
		}

		if (HurtLock) {
			if (Playing(hurtClip)) return;
			HurtLock = false;
			SendMessage("HurtAnimationComplete", null, SendMessageOptions.DontRequireReceiver);
		}
		if (SwingLock) {
			if (Playing(swingClip)) return;
			EndSwing();
		}
		if (s == null || motor == null || (customLock && Playing(customClip))) return;
		customLock = false;
		string want = !motor.IsGrounded() ? jumpClip : Mathf.Abs(motor.movement.velocity.x) > 0.5f ? walkClip : idleClip;
		// A new state restarts its clip; an ended clip (a movement loop or a custom clip) too.
		if (want != motionClip || s.CurrentClip == null || !s.IsPlaying(s.CurrentClip)) {
			motionClip = want;
			s.Play(want);
		}
	}
}
