/*
 * Restores the world rotation captured at Awake after each frame's updates.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
	private Quaternion rotation;
	
	void Awake()
	{
		rotation = transform.rotation;
	}
	
	void LateUpdate()
	{
		transform.rotation = rotation;
	}
}
