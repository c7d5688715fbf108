using UnityEngine;

/// <summary>
/// Marks a trail object of a character skin or an effect. Its owner shows or hides the trail by moving
/// this object between the "Character" layer (rendered) and the "LineRender" layer (not rendered).
/// </summary>
public class Trail : MonoBehaviour
{
}
