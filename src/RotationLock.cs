using UnityEngine;

// Holds an NPC's root at the rotation it woke with, whatever physics or animation did to it.
internal class RotationLock {

	private Transform target;
	private Quaternion rotation;

	internal RotationLock(Transform target) {
		this.target = target;
		rotation = target.rotation;
	}

	internal void LockRotation() {
		target.rotation = rotation;
	}
}
