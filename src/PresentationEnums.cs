using UnityEngine;

public enum FadeType
{
	Black,
	White
}

/// <summary>
/// Music tracks; each name matches a MusicTheme key. custom means the area's own clip.
/// </summary>
public enum MusicTrackKey
{
	silence,
	titlescreen,
	GuardonSanctum,
	endgame,
	custom
}

/// <summary>
/// Camera shake over time: GradualDecrease calms down, GROW builds up.
/// </summary>
public enum ShakeStyle
{
	GradualDecrease,
	GROW
}

public enum TransitionType
{
	Normal
}
