/*
 * Holds a base's team ID, which ControlTargetMark reads to colour the mark.
 */
using UnityEngine;

public class ManageBase : MonoBehaviour {

	public int TeamID;

}
