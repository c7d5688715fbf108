/*
 * A Block subtype with no members; only its type distinguishes it.
 */
using UnityEngine;

public class BottomBlock : Block
{
}
