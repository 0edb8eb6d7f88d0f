/*
 * Its Awake and Start are empty, so the component does nothing.
 */
using UnityEngine;

public class MouseCursorManager : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Start()
	{
	}
}
