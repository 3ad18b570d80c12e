using UnityEngine;

/// <summary>
/// Keeps the camera at its starting offset from the car each frame until the car sends StopCamera.
/// </summary>
public class CameraFollow : MonoBehaviour {

	public Transform car;
	private Vector3 offset;
	private bool stopped;

	// Use this for initialization
	private void Start () {
		offset = transform.position - car.position;
	}

	// Update is called once per frame
	private void Update () {
		if(!stopped)
			transform.position = car.position + offset;
	}

	private void StopCamera()
	{
		stopped = true;
	}
}
