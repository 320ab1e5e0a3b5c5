using UnityEngine;

/// <summary>
/// Shakes the camera it sits on: IncreaseMagnitude adds to a shared magnitude, and each frame the
/// camera is offset from its resting place by a random amount of that size while the magnitude
/// fades out.
/// </summary>
public class CameraShake : MonoBehaviour
{
	private static float magnitude;

	public float unitsPerMagnitude = 0.05f;
	public float fadePerSecond = 4f;

	private Vector3 restPosition;

	public static void IncreaseMagnitude(int amount)
	{
		magnitude += amount;
	}

	void Start()
	{
		restPosition = transform.position;
	}

	void Update()
	{
		magnitude = Mathf.Max(0f, magnitude - fadePerSecond * Time.deltaTime);
		transform.position = restPosition + Random.insideUnitSphere * magnitude * unitsPerMagnitude;
	}
}
