using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Single live camera controller; OwnAwake destroys any later copy so scene reloads keep the
	/// first one.
	/// </summary>
	internal static CameraController instance;

    float xVelocity;
    float smoothTime = 0.08f;

	internal Transform target;
	public Transform thisTransform;
    public Camera thisCamera;
	internal float widthOffset;
	internal float leftBorder = 5.0f;
	internal float rightBorder;
	public AudioListener audioListener;

	float newCameraXPos;
	internal float oldCameraXPos;
	internal bool moveFinished;
	float originalFov;
	float zoomFov;
	bool cameraZoom;
	internal bool cameraMove;
	float fovPoslimit;
	float cameraMovePos;
	internal LayerMask defaultCulling;

	float screenWidth, rightBorderTemp, cameraRightBorder;

    public void Awake()
    {
        OwnAwake();
    }

	/// <summary>
	/// Sets the instance to this class and destroy if an instance already exists
	/// </summary>
	void OwnAwake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A duplicate returns right away, so the quality, frame rate and DontDestroyOnLoad
			// settings run only once.
			Destroy(gameObject);
			return;
		}
        QualitySettings.realtimeReflectionProbes = false;
        Application.targetFrameRate = 60;
		DontDestroyOnLoad(transform.gameObject);
    }

	public void Start()
    {
        OwnStart();
    }

	/// <summary>
	/// Gets the camera and fixes orientation issues
	/// </summary>
	void OwnStart ()
	{
		if (thisTransform == null)
		{
			thisTransform = this.transform;
		}
        if (thisCamera == null)
        {
            thisCamera = thisTransform.GetComponent<Camera>();
        }
		if (audioListener == null)
		{
			// Assumes a child named "AudioListener" exists when none is assigned; otherwise Find
			// returns null and this throws.
			audioListener = thisTransform.Find("AudioListener").GetComponent<AudioListener>();
		}
        defaultCulling = thisCamera.cullingMask;
		thisCamera.transparencySortMode = TransparencySortMode.CustomAxis;
		// Orientation and aspect are applied after short delays rather than in Start, so Screen
		// and camera.aspect are read once the display has settled.
		Invoke("SetOrientation", 0.05f);
		Invoke("SetAspect", 0.5f);
	}

	/// <summary>
	/// Sets the screen orientation to landscape because some
	/// android os versions default to portrait mode after starting the game
	/// </summary>
    public void SetOrientation()
    {
        if ((Screen.orientation == ScreenOrientation.Unknown) ||
            (Screen.orientation == ScreenOrientation.Portrait) ||
            (Screen.orientation == ScreenOrientation.PortraitUpsideDown))
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            return;
        }
        // These listed tablet models still get landscape forced even when they already report a
        // landscape orientation.
        switch (DataManager.androidPlatform)
        {
            case androidPlatforms.amazon:
                if (SystemInfo.deviceModel == "Amazon KFAPWA" ||
                    SystemInfo.deviceModel == "Amazon KFAPWI" ||
                    SystemInfo.deviceModel == "Amazon KFTHWA" ||
                    SystemInfo.deviceModel == "Amazon KFTHWI" ||
                    SystemInfo.deviceModel == "Amazon KFSOWI")
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                break;
        }
    }

	/// <summary>
	/// Sets the camera aspect and adjusts the borders for wide screens
	/// </summary>
	public void SetAspect ()
	{
		// straighten horizon
		if (thisCamera.aspect < 1.5f)
		{
			widthOffset = 0.0f;
			// Narrow screens widen the view instead of moving the borders. Example: fov 60 at
			// aspect 1.333 gives 60*1.5/1.333 = 67.5, scaled by 0.97 to about 65.5.
			float widenedFov = ((thisCamera.fieldOfView * 1.5f) / thisCamera.aspect);
			thisCamera.fieldOfView = (widenedFov * 0.97f);
		}
		else
		{
			// Wide screens keep the fov and push the left border in. Example: aspect 1.778 gives
			// |1.5-1.778|*5 = 1.39, so leftBorder goes from 5 to about 6.39.
			widthOffset = (Mathf.Abs(1.5f - thisCamera.aspect) * 5.0f);
			// leftBorder is added to, not set, so calling SetAspect a second time shifts the
			// border again.
			leftBorder += widthOffset;
		}

		// get the field of view limits
		originalFov = thisCamera.fieldOfView;
		zoomFov = originalFov + 0.3f;
		// World x of the right screen edge at depth 570; used below as the visible width for
		// borders and the pan threshold.
		screenWidth = thisCamera.ViewportToWorldPoint(new Vector3(1,1,570.0f)).x;
	}

	/// <summary>
	/// Move the camera to the start position
	/// </summary>
	internal void MoveToStartPos ()
	{
		thisTransform.position = new Vector3(leftBorder, thisTransform.position.y, thisTransform.position.z);
	}

	/// <summary>
	/// Moves the camera to the desired position with smooth dampening effect
	/// </summary>
	/// <param name="targetPosX">Target position x.</param>
	internal IEnumerator MoveToSmooth (float targetPosX)
	{
		// Duration grows with distance and is clamped to 1-20 s. Example: 100 units gives 7 s; 5
		// units gives 1 s.
		float time = Mathf.Clamp(Mathf.Abs(targetPosX - thisTransform.position.x) * 0.07f, 1.0f, 20.0f);
		xVelocity = 0;
		if (thisTransform.position.x < targetPosX)
		{
			while (thisTransform.position.x < targetPosX)
			{
                // Aims past the target by time*1.7 so SmoothDamp does not slow to a crawl just
                // short of it, which would stop the loop from ending.
                thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, targetPosX + time * 1.7f, ref xVelocity, time), thisTransform.position.y, thisTransform.position.z);
				yield return null;
			}
		}
		else
		{
			while (thisTransform.position.x > targetPosX)
			{
                thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, targetPosX - time * 1.7f, ref xVelocity, time), thisTransform.position.y, thisTransform.position.z);
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Moves the camera instantly to a position
	/// </summary>
	/// <param name="targetPosX">Target position x.</param>
	internal void MoveToInstant (float targetPosX)
	{
		thisTransform.position = new Vector3(targetPosX, thisTransform.position.y, thisTransform.position.z);
	}

	/// <summary>
	/// Move the camera to a position
	/// </summary>
	/// <param name="targetPosX">Target position x.</param>
	internal IEnumerator MoveTo (float targetPosX)
	{
		float xDistance = Mathf.Abs(targetPosX - thisTransform.position.x);
		// Duration is clamped to 1-4 s and the aim overshoots by 7% of the distance. Example: 50
		// units gives 2 s and an aim of target+3.5.
		float time = Mathf.Clamp(xDistance * 0.04f, 1.0f, 4.0f);

		float aimPosX = targetPosX + (xDistance * 0.07F);
		moveFinished = false;
		xVelocity = 0;
		// Only moves rightward; a target left of the camera ends at once. Setting moveFinished
		// from outside cancels the move.
		while (!moveFinished && thisTransform.position.x < targetPosX)
		{
            thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x, aimPosX, ref xVelocity, time, 20.0f), thisTransform.position.y, thisTransform.position.z);
			yield return null;
		}
		moveFinished = true;
		yield break;
	}

	/// <summary>
	/// Follow the player target
	/// </summary>
	/// <returns>Coroutine</returns>
	public IEnumerator FollowTarget()
	{
		while (GameManager.instance.gameState != gameStates.finished && target != null)
		{
			SetRightBorder();
			if (!cameraMove)
			{
				// Follows 3 units ahead of the player, clamped inside the borders and narrowed by
				// fovPoslimit while zoomed out.
				newCameraXPos = Mathf.Clamp(Mathf.SmoothDamp(thisTransform.position.x, target.position.x + 3.0f, ref xVelocity, smoothTime), leftBorder + fovPoslimit, cameraRightBorder - fovPoslimit);
				if (thisTransform.position.x != newCameraXPos)
				{
					thisTransform.position = new Vector3(newCameraXPos, thisTransform.position.y, thisTransform.position.z);
				}
			}
			yield return null;
		}
		// If the game ends mid-pan, zoom and pan state are cleared so the next follow starts from
		// the original fov.
		if (cameraMove)
		{
			ResetCameraZoom();
		}
		yield break;
	}

	/// <summary>
	/// Sets the right border for camera movement
	/// </summary>
    void SetRightBorder ()
	{
		if (GameManager.instance.bigTruck != null && GameManager.instance.bigTruck.baseMode)
		{
			// In base mode the border stops 4 units before the truck, but never left of the normal
			// level border.
			rightBorderTemp = GameManager.instance.bigTruck.thisCollider.bounds.min.x - 4.0f - widthOffset;
			if (rightBorderTemp < GameManager.instance.levelWidth - 3.0f - widthOffset)
			{
				rightBorderTemp = GameManager.instance.levelWidth - 3.0f - widthOffset;
			}
		}
		else
		{
			rightBorderTemp = (GameManager.instance.levelWidth - 3.0f - widthOffset);
		}
		// If the camera is already past the border it is not pulled back; the border moves with
		// the camera instead.
		if (thisTransform.position.x > rightBorderTemp)
		{
			cameraRightBorder = thisTransform.position.x;
			// rightBorder is the visible world edge: the camera limit plus half the screen width.
			rightBorder = (thisTransform.position.x) + (screenWidth * 0.5f);
		}
		else
		{
			cameraRightBorder = rightBorderTemp;
			rightBorder = rightBorderTemp + (screenWidth * 0.5f);
		}
	}

	/// <summary>
	/// Starts moving the camera as ruled by button interaction
	/// </summary>
	/// <param name="button">Button.</param>
	internal void CameraMove(ButtonController button)
	{
		// Panning is refused on levels no wider than 80% of the screen, and while a pan is already
		// running.
		if (cameraRightBorder > screenWidth * 0.8f && !cameraMove)
		{
			cameraMove = true;
			if (!DataManager.swipeControl)
			{
				PlayerController.instance.movable = false;
			}
			StartCoroutine("CameraZoomOut");
			StartCoroutine("CameraMoveRoutine", button);
		}
	}
	
	/// <summary>
	/// Stops the camera from being able to move
	/// </summary>
	internal void CameraMoveStop()
	{
		cameraMove = false;
		if (!DataManager.swipeControl)
		{
			PlayerController.instance.movable = true;
		}
	}

	/// <summary>
	/// Coroutine that allows the camera to move to the left and right as ruled by button interaction
	/// </summary>
	/// <returns>The move routine.</returns>
	/// <param name="button">Button.</param>
	IEnumerator CameraMoveRoutine(ButtonController button)
	{
		while (cameraMove)
		{
			// Speed follows the pointer offset from the button, capped at 0.3 units per frame
			// either way.
			cameraMovePos = button.thisTransform.position.x + GuiManager.instance.touchCamera.ScreenToWorldPoint(Input.mousePosition).x;
			thisTransform.position = new Vector3(Mathf.Clamp(thisTransform.position.x + Mathf.Clamp(cameraMovePos * 0.04f, -0.3f, 0.3f), leftBorder + fovPoslimit, cameraRightBorder - fovPoslimit), thisTransform.position.y, thisTransform.position.z);
			yield return null;
		}
		StartCoroutine("CameraZoomIn");
		yield break;
	}
	
	/// <summary>
	/// Coroutine that zooms out the camera slightly to see around a bit better
	/// </summary>
	/// <returns>The zoom out.</returns>
	IEnumerator CameraZoomOut()
	{
		// Grows fov by 0.01 per frame up to 0.3 above the original. Each 0.1 of fov narrows both
		// camera limits by 0.8 units.
		while (cameraMove && thisCamera.fieldOfView < zoomFov)
		{
			thisCamera.fieldOfView = Mathf.Clamp(thisCamera.fieldOfView + 0.01f, originalFov, zoomFov);
			fovPoslimit = (thisCamera.fieldOfView - originalFov) * 8.0f;
			yield return null;
		}
		cameraZoom = true;
		yield break;
	}
	
	/// <summary>
	/// Coroutine to bring the camera zoom back to the original field of view
	/// </summary>
	/// <returns>The zoom in.</returns>
	IEnumerator CameraZoomIn ()
	{
		while (thisCamera.fieldOfView > originalFov)
		{
			// Zooms back in twice as fast as zooming out; fovPoslimit shrinks to 0 with it.
			thisCamera.fieldOfView = Mathf.Clamp(thisCamera.fieldOfView - 0.02f, originalFov, zoomFov);
			fovPoslimit = (thisCamera.fieldOfView - originalFov) * 8.0f;
			yield return null;
		}
		cameraZoom = false;
		yield break;
	}
	
	/// <summary>
	/// Reset the camera to the player
	/// </summary>
	internal void ResetCameraZoom()
	{
		StopCoroutine("CameraMoveRoutine");
		StopCoroutine("CameraZoomIn");
		StopCoroutine("CameraZoomOut");
		cameraMove = false;
		thisCamera.fieldOfView = originalFov;
		fovPoslimit = 0f;
		if (target != null)
		{
			newCameraXPos = Mathf.Clamp(Mathf.SmoothDamp(thisTransform.position.x, target.position.x + 3.0f, ref xVelocity, smoothTime), leftBorder + fovPoslimit, cameraRightBorder - fovPoslimit);
			if (thisTransform.position.x != newCameraXPos)
			{
				thisTransform.position = new Vector3(newCameraXPos, thisTransform.position.y, thisTransform.position.z);
			}
		}
	}
}
