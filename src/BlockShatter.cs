/*
 * Sprite subclass with no members of its own; it only inherits Sprite behavior.
 */
using UnityEngine;

public class BlockShatter : Sprite {


}
