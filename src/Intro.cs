/*
 * Shows a startup logo and then opens the MainMenu scene. Start fills any references left unset,
 * hides the logo when the orientation is portrait or unknown, and starts AndroidStart.
 * AndroidStart skips straight to the menu if the logo is hidden; otherwise it fades the loading
 * screen's shared material in, waits three seconds, and fades it out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
	public Transform thisTransform;
	public Renderer loadingScreen;
	public Transform logoMesh;

	public void Start()
	{
		if (thisTransform == null)
		{
			thisTransform = transform;
		}

		if (loadingScreen == null)
		{
			loadingScreen
				= GameObject.Find(
					"LoadingScreen").GetComponent<Renderer>();
		}

		if (logoMesh == null)
		{
			logoMesh
				= thisTransform.Find(
					"UIZalneliaLogoMesh").transform;
		}

		if (Screen.orientation == ScreenOrientation.Unknown
			|| Screen.orientation == ScreenOrientation.Portrait
			|| Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			logoMesh.gameObject.SetActive(false);
		}

		StartCoroutine(AndroidStart());
	}

	private IEnumerator WebStart()
	{
		SceneManager.LoadScene("MainMenu");
		yield break;
	}

	private IEnumerator AndroidStart()
	{
		yield return new WaitForSeconds(0.1f);

		if (!logoMesh.gameObject.activeSelf)
		{
			SceneManager.LoadScene("MainMenu");
			yield break;
		}

		// Places the intro at the center of the main camera's view, 570 units in front of it.
		thisTransform.position
			= CameraController.instance.thisCamera
				.ViewportToWorldPoint(
					new Vector3(0.5f, 0.5f, 570f));

		//fade in
		for (int i = 20; i >= 0; --i)
		{
			loadingScreen.sharedMaterial.SetFloat(
				"_Fade", i * 0.05f);
			yield return null;
		}

		yield return new WaitForSeconds(3);

		//fade out
		for (int i = 0; i <= 20; ++i)
		{
			loadingScreen.sharedMaterial.SetFloat(
				"_Fade", i * 0.05f);
			yield return null;
		}
		SceneManager.LoadScene("MainMenu");
		yield break;
	}
}
