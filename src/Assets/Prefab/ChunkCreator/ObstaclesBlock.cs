/*
 * A LevelComponent subtype with no members of its own.
 */
using UnityEngine;

public class ObstaclesBlock : LevelComponent
{
}
