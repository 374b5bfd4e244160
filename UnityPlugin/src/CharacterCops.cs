/*
 * Empty behaviour that holds one private CuteCharacters field and has no methods.
 */
using UnityEngine;

public class CharacterCops : MonoBehaviour {

	private CuteCharacters cuteCharacters;
}
