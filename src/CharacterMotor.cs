using UnityEngine;

/// <summary>
/// Platform motor of every creature: turns inputMoveDirection and inputJump into movement through
/// the CharacterController, with gravity, jumps and landings. Units are world units (a tile is
/// TILE_SIZE, 16). Sends "OnJump" when a jump starts and "OnLand" when it lands.
/// </summary>
public class CharacterMotor : MonoBehaviour {
	[System.Serializable]
	public class Movement {
		public Vector3 velocity;
	}

	public float maxSpeed = 96f;            // six tiles a second
	public float groundAcceleration = 1200f;
	public float airAcceleration = 600f;
	public float runFraction = 0.75f;       // isRunning above this share of maxSpeed
	public float gravity = 640f;
	public float maxFallSpeed = 400f;       // eight units a step at most, half a tile
	public float jumpHeight = 56f;          // three and a half tiles with the button held
	public float jumpBreakGravity = 3f;     // gravity factor while a released jump still rises
	public float waterSpeed = 0.5f;         // speed and fall speed factor in Water
	public float waterGravity = 0.4f;

	public PhysicalMediumType CurrentMedium = PhysicalMediumType.Air;
	public bool canControl = true;
	[SerializeField] bool zLock = true;
	/// <summary>While on, z stays where it is at the first step after turning it on.</summary>
	public bool lockZ { get { return zLock; } set { zLock = value; zHeld = false; } }
	public bool inputJump;
	public Vector3 inputMoveDirection;
	public int lastMoveDirectionX = 1;
	public Movement movement = new Movement();

	[System.NonSerialized] bool grounded;
	[System.NonSerialized] bool paused;
	[System.NonSerialized] bool rising;       // in the air after a jump or an upward SetVelocity
	[System.NonSerialized] bool breakLocked;  // LockJumpBreak was called for this rise
	[System.NonSerialized] bool jumpUsed;     // the held button already made a jump
	[System.NonSerialized] bool doubleJumped; // the player's one jump in the air since it left the ground
	[System.NonSerialized] bool zHeld;
	[System.NonSerialized] float lockedZ;
	CharacterController controller;

	public bool isRunning { get { return grounded && Mathf.Abs(movement.velocity.x) > runFraction * maxSpeed; } }

	public bool IsGrounded() { return grounded; }

	public void SetPaused(bool p) { paused = p; }

	public void LockJumpBreak() { breakLocked = true; }

	/// <summary>An upward velocity leaves the ground and counts as a jump's rise.</summary>
	public void SetVelocity(Vector3 v) {
		v.z = 0;
		movement.velocity = v;
		if (v.y > 0) {
			grounded = false;
			rising = true;
		}
	}

	/// <summary>The player, once the double_jump powerup is taken (PlayerData.HasDoubleJump).</summary>
	bool CanDoubleJump() {
		Creature creature = GetComponent<Creature>();
		return creature != null && creature.creatureFaction == Faction.PLAYER && !CoreSystems.isNull() && CoreSystems.PlayerData.HasDoubleJump;
	}

	void FixedUpdate() {
		if (paused) return;
		if (controller == null) controller = GetComponent<CharacterController>();
		if (controller == null) return;
		float dt = Time.fixedDeltaTime;
		bool water = CurrentMedium == PhysicalMediumType.Water;
		Vector3 v = movement.velocity;

		float dir = canControl ? Mathf.Clamp(inputMoveDirection.x, -1f, 1f) : 0f;
		if (dir != 0) lastMoveDirectionX = dir > 0 ? 1 : -1;
		float target = dir * maxSpeed * (water ? waterSpeed : 1f);
		float step = (grounded ? groundAcceleration : airAcceleration) * dt;
		// Without input a creature in the air keeps its drift (knockbacks, launches).
		if (grounded || dir != 0) v.x = v.x < target ? Mathf.Min(v.x + step, target) : Mathf.Max(v.x - step, target);

		float g = gravity * (water ? waterGravity : 1f);
		bool held = canControl && inputJump;
		if (!inputJump) jumpUsed = false;
		if (grounded && held && !jumpUsed) {
			// Start speed for jumpHeight under this medium's gravity.
			v.y = (float)System.Math.Sqrt(2 * g * jumpHeight);
			jumpUsed = true;
			grounded = false;
			rising = true;
			breakLocked = false;
			SendMessage("OnJump", null, SendMessageOptions.DontRequireReceiver);
		} else if (!grounded && held && !jumpUsed && !doubleJumped && CanDoubleJump()) {
			v.y = (float)System.Math.Sqrt(2 * g * jumpHeight);
			jumpUsed = doubleJumped = rising = true;
			breakLocked = false;
			Creature creature = GetComponent<Creature>();
			if (creature.DoubleJumpEffectPrefab != null) {
				Instantiate(creature.DoubleJumpEffectPrefab, (creature.AnchorFeet != null ? creature.AnchorFeet.transform : transform).position, Quaternion.identity);
			}
		} else if (rising && v.y > 0 && canControl && !held && !breakLocked) {
			g *= jumpBreakGravity;
		}
		v.y = Mathf.Max(v.y - g * dt, -maxFallSpeed * (water ? waterSpeed : 1f));
		v.z = 0;

		Vector3 before = transform.position;
		if (!zHeld) lockedZ = before.z;
		zHeld = true;
		controller.Move(v * dt);
		Vector3 after = transform.position;
		if (zLock && after.z != lockedZ) {
			after.z = lockedZ;
			transform.position = after;
		}
		// The velocity is what the controller let through, so walls and floors stop it.
		v = (after - before) / dt;
		v.z = 0;
		movement.velocity = v;

		bool wasGrounded = grounded;
		grounded = controller.isGrounded;
		if (grounded) doubleJumped = false;
		if (grounded && !wasGrounded) {
			rising = false;
			breakLocked = false;
			SendMessage("OnLand", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
