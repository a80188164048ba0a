using UnityEngine;

/// <summary>
/// The aiming reticule: its colour and the texture shown while defending.
/// </summary>
public class GUI_Crosshair_Position : MonoBehaviour {
	public Color Color = Color.white;
	public Texture DefenseTexture;
}
