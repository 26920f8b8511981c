using UnityEngine;

/// <summary>
/// Something that moves along a direction which other objects may turn.
/// </summary>
public interface ITurnable
{
	Vector3 GetCurrentDirection();
	Transform GetTransform();
	void SetCurrentDirection(Vector3 direction);
	void SetCurrentVelocity(float velocity);
	void DestructOnTouch();
}
