/*
 * Base type for the top and bottom blocks; adds nothing to LevelComponent.
 */
using UnityEngine;

public class Block : LevelComponent
{
}
