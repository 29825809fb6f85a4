/*
 * Marks an object as a destructible target and links it to the checkpoint it unlocks.
 */
using UnityEngine;

public class IAmTarget : MonoBehaviour {
	public CheckPoint checkpoint;
}
