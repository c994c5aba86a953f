using UnityEngine;

// Gameplay video recording. No device here records, so only whether it is shown is kept.
public class RecorderReplay : MonoBehaviour
{
	internal static RecorderReplay instance;

	internal bool showing;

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

	internal void Show()
	{
		showing = true;
	}

	internal void Hide()
	{
		showing = false;
	}
}
