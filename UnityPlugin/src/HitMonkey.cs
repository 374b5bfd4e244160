/*
 * A MeleeHitBox subclass that adds no members of its own.
 */
using UnityEngine;

public class HitMonkey : MeleeHitBox {

}
