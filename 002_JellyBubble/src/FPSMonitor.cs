using UnityEngine;

/// <summary>
/// Sits on "MainGameObject" beside Constants; MainScene writes the tilt step it takes from the
/// accelerometer into AccelX each frame, so the last reading can be looked at.
/// </summary>
public class FPSMonitor : MonoBehaviour
{
	public float AccelX;
}

// EOF
