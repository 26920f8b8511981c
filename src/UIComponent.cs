/*
 * GUILayout helpers that open and close full-screen areas. Each Begin call leaves areas and groups
 * open and must be paired with its End call in the same OnGUI pass.
 */
using UnityEngine;

public class UIComponent : MonoBehaviour
{
	public int defaultSpace;
	
	/// <summary>
	/// Flexible space on all four sides centres the content. yOffset moves the area down but keeps
	/// the full screen height.
	/// </summary>
	protected void BeginCenterArea(int yOffset)
	{
		GUILayout.BeginArea (new Rect(0, yOffset, Screen.width, Screen.height));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
	}
	
	protected void EndCenterArea()
	{
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	protected void BeginTopArea()
	{
		GUILayout.BeginArea (new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();
	}

	protected void EndTopArea()
	{
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	protected void BeginBottomArea()
	{
		GUILayout.BeginArea (new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
	}
	
	protected void EndBottomArea()
	{
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}	
}
