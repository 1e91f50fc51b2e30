using UnityEngine;

/// <summary>
/// The visible edges, in world units, of the top-down orthographic camera looking down -Y: left
/// and right are world x, top and bottom are world z. Uses viewCamera, or Camera.main when unset.
/// </summary>
public class CameraUtil : MonoSingleton<CameraUtil>
{
	[SerializeField]
	private Camera viewCamera;

	public float CameraTop
	{
		get { return ViewportPoint(0.5f, 1.0f).z; }
	}

	public float CameraBottom
	{
		get { return ViewportPoint(0.5f, 0.0f).z; }
	}

	public float CameraLeft
	{
		get { return ViewportPoint(0.0f, 0.5f).x; }
	}

	public float CameraRight
	{
		get { return ViewportPoint(1.0f, 0.5f).x; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private Vector3 ViewportPoint(float x, float y)
	{
		Camera cam = viewCamera != null ? viewCamera : Camera.main;
		return cam.ViewportToWorldPoint(new Vector3(x, y, 0));
	}
}
