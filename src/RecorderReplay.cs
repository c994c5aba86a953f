using UnityEngine;

// Gameplay video recording. No device here records.
public class RecorderReplay : MonoBehaviour
{
	internal static RecorderReplay instance;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	internal void Hide()
	{
	}
}
