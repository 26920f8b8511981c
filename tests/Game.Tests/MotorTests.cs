/*
 * Tests the player's movement, jumping, hurt and swing handling frame by frame. Each test gets a
 * fresh NewGame player, sets the fake Input axes and buttons, and advances the Engine. It then
 * reads position, animator facing and locks, grounded state and recorded sounds. Input stays as
 * set until a test clears it, so tests release what they press before the next step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player walks, jumps, is hurt and swings through the game's own Creature,
// CharacterMotor, CharacterAnimator and PlayerComponent, standing on the floor of the host's Area1.
public class MotorTests : GameTest
{
	readonly Creature player;
	readonly CharacterAnimator animator;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from its own NewGame player
	/// and the animator cached from it.
	/// </summary>
	public MotorTests()
	{
		player = NewGame();
		animator = player.GetComponent<CharacterAnimator>();
	}

	float X { get { return player.transform.position.x; } }
	float Y { get { return player.transform.position.y; } }

	// How high the player rises above where it stands now.
	float Rise()
	{
		// start and top both begin at the current Y and top only grows, so the result is never
		// negative.
		float start = Y, top = Y;
		// All sixty frames are sampled even after landing; callers then expect the player
		// grounded, so the window must cover the whole arc.
		for (int i = 0; i < 60; i++) { Engine.Frame(); top = Mathf.Max(top, Y); }
		return top - start;
	}

	[Fact]
	public void HorizontalMovesAndFacesUnlessControlIsOff()
	{
		float x = X;
		Input.SetAxis("Horizontal", 1);
		Engine.Frames(20);
		Assert.True(X > x + 20, "moved right");
		Assert.Equal(1, animator.xDir);
		x = X;
		Input.SetAxis("Horizontal", -1);
		Engine.Frames(20);
		// The leftward check asks for only 10 units in the same 20 frames, because the walk starts
		// from rightward motion.
		Assert.True(X < x - 10, "moved left");
		Assert.Equal(-1, animator.xDir);
		Input.SetAxis("Horizontal", 0);
		// The axis is cleared for 10 frames before control is cut, so the position captured next
		// is taken with no input held.
		Engine.Frames(10);
		player.Motor.canControl = false;
		x = X;
		Input.SetAxis("Horizontal", 1);
		Engine.Frames(20);
		// With canControl off, both the exact x and the -1 facing from the leftward walk must
		// ignore the held axis.
		Assert.Equal(x, X);
		Assert.Equal(-1, animator.xDir);
	}

	[Fact]
	public void JumpRisesAndLandsWithJumpThenLandSounds()
	{
		float ground = Y;
		// Sounds recorded so far are skipped below, so only this jump's sounds are compared.
		int before = Sounds().Count;
		Input.SetButton("Jump", true);
		Engine.Frames(10);
		Assert.True(Y > ground + 16, "rose a tile");
		Assert.False(player.Motor.IsGrounded());
		Input.SetButton("Jump", false);
		// Waits at most 100 frames for landing; the next assert fails if the player never lands.
		for (int i = 0; i < 100 && !player.Motor.IsGrounded(); i++) Engine.Frame();
		Assert.True(player.Motor.IsGrounded());
		Assert.Equal(ground, Y, 2);
		// Other sounds are filtered out, and exactly one jump followed by one land must remain, in
		// that order.
		Assert.Equal(new[] { "jump", "land" }, Sounds().Skip(before).Where(s => s == "jump" || s == "land"));
	}

	[Fact]
	public void HurtLocksControlUntilTheHurtClipEnds()
	{
		// The hit comes from 20 units to the player's right, for 1 damage.
		player.wasHurt(player.transform.position + new Vector3(20, 0, 0), 1, DamageType.Normal);
		Assert.True(animator.HurtLock);
		Assert.False(player.Motor.canControl);
		Assert.False(player.CanAttack);
		// Forty frames must outlast the hurt clip; after that, lock, control and attacking must
		// all be restored together.
		Engine.Frames(40);
		Assert.False(animator.HurtLock);
		Assert.True(player.Motor.canControl);
		Assert.True(player.CanAttack);
	}

	[Fact]
	public void Fire1SwingsTheHammerAndThenAllowsAttacksAgain()
	{
		CoreSystems.PlayerData.HasAtLeastOneHammer = true;
		CoreSystems.PlayerData.HammerInventory[0].IsUnlocked = true;
		Input.SetButton("Fire1", true);
		// One frame of Fire1 must be enough to enter the swing lock.
		Engine.Frame();
		Assert.True(animator.SwingLock);
		Assert.False(player.CanAttack);
		Input.SetButton("Fire1", false);
		Engine.Frames(30);
		Assert.False(animator.SwingLock);
		Assert.True(player.CanAttack);
	}

	[Fact]
	public void ASecondJumpInTheAirNeedsTheDoubleJumpPowerup()
	{
		float ground = Y;
		float[] tops = new float[2];
		// Pass 0 runs without the double jump and pass 1 with it. Everything else is the same, so
		// any difference in height comes from the powerup.
		for (int n = 0; n < 2; n++)
		{
			CoreSystems.PlayerData.HasDoubleJump = n == 1;
			Input.SetButton("Jump", true);
			Engine.Frames(15);
			Input.SetButton("Jump", false);
			// The released frame makes the next press a new press rather than a held button.
			Engine.Frame();
			Input.SetButton("Jump", true);
			// Only the height reached after the second press is kept, measured from the starting
			// ground.
			for (int i = 0; i < 25; i++) { Engine.Frame(); tops[n] = Mathf.Max(tops[n], Y - ground); }
			Input.SetButton("Jump", false);
			// The player lands before the next pass, so both passes start grounded.
			for (int i = 0; i < 100 && !player.Motor.IsGrounded(); i++) Engine.Frame();
		}
		Assert.True(tops[0] < 60 && tops[1] > 90, "without " + tops[0] + ", with " + tops[1]);
	}

	[Fact]
	public void SetVelocityLaunchesAndLockJumpBreakKeepsTheRise()
	{
		player.Motor.SetVelocity(new Vector3(0, 250, 0));
		Assert.False(player.Motor.IsGrounded());
		float cut = Rise();
		Assert.True(player.Motor.IsGrounded());
		player.Motor.SetVelocity(new Vector3(0, 250, 0));
		// The only difference from the first launch is LockJumpBreak, and the rise must then be
		// more than twice as high.
		player.Motor.LockJumpBreak();
		float full = Rise();
		Assert.True(cut > 8, "launched: " + cut);
		Assert.True(full > 2 * cut, "full " + full + " cut " + cut);
	}
}
