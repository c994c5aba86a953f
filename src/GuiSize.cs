/*
 * Lays out the menu and in-game UI to fit the screen's aspect ratio and height, using a baseline
 * view of 15 by 10 world units (half-sizes 7.5 and 5). SetGUISize sizes the touch camera, then
 * derives shared static offsets, borders and anchor positions from it. ResizeUI first refreshes
 * the main camera's aspect, then these values, then hands them to the layout routine for the
 * current scene. The scene routines read cameraHOffset, cameraVOffset, sWidth and sHeight, so they
 * are only meaningful after SetGUISize has run at least once.
 */
using UnityEngine;

public class GuiSize : MonoBehaviour
{
	/// <summary>
	/// Last aspect ratio the layout was built for; the starting value of -1 can never equal a real
	/// width/height ratio, so the first SetUISize call always does a full rebuild.
	/// </summary>
	public static float sRatio = -1;

	/// <summary>
	/// Extra world units the current view has beyond the 7.5 by 5 baseline half-extents; zero on a
	/// 3:2 screen with an orthographic size of 5, and used by the scene routines to push items
	/// outward.
	/// </summary>
	public static float cameraHOffset = 0;
	public static float cameraVOffset = 0;

	/// <summary>
	/// Visible size of the touch camera in world units and its edges around the origin, which is
	/// assumed to be the camera's center.
	/// </summary>
	public static float sWidth;
	public static float sHeight;
	public static float borderLeft;
	public static float borderRight;
	public static float borderTop;
	public static float borderBottom;

	/// <summary>
	/// Used doubled to inset the select and action bars from the left and right borders.
	/// </summary>
	public static float buttonMargin = 0.05f;
	//margin for start/back/etc
	public static float selectButtonMarginX = 1.85f;
	public static float selectButtonMarginY = 1.32f;

	public static Vector2 selectBackButtonPos;
	public static Vector2 selectContinueButtonPos;
	public static Vector2 timerPos = new Vector2(0, 0.34f);

	public static Vector2 topBarPos;
	public static Vector3 bottomBarPos;
	public static Vector2 selectBarPos;
	public static Vector2 actionBarPos;
	public static Vector2 selectWindowStartPos;
	public static Vector2 playerHpBarPos;
	public static Vector2 pauseButtonPos;
	public static Vector2 cameraButtonPos = new Vector2(0, -0.2f);

	/// <summary>
	/// Rebuilds the whole layout only when the aspect ratio has changed since the last build;
	/// otherwise it only re-applies the camera size, which depends on Screen.height and can change
	/// on its own.
	/// </summary>
	public static void SetUISize(GuiManager GUIM)
	{
		float aspect
			= (float)Screen.width / (float)Screen.height;

		if (sRatio != aspect)
		{
			SetGUISize(GUIM, aspect);
		}
		else
		{
			SetGuiCameraSize(GUIM);
		}
	}

	/// <summary>
	/// Screen.height / 64 is integer division before the 0.5 factor, so 720 pixels gives 11 * 0.5 =
	/// 5.5 and 1080 gives 8, which clamps to 6 on near-4:3 cameras (aspect below 1.34) and to 5.8
	/// on wider ones; short screens never go below 5.
	/// </summary>
	public static void SetGuiCameraSize(GuiManager GUIM)
	{
		if (GUIM.touchCamera.aspect < 1.34f)
		{
			GUIM.touchCamera.orthographicSize
				= Mathf.Clamp(Screen.height / 64 * 0.5f, 5.0f, 6.0f);
		}
		else
		{
			GUIM.touchCamera.orthographicSize
				= Mathf.Clamp(Screen.height / 64 * 0.5f, 5.0f, 5.8f);
		}
	}

	public static void SetGUISize(GuiManager GUIM, float ratio)
	{
		// Returns before sRatio is stored, so a call made before the touch camera exists is
		// retried on the next SetUISize.
		if (GUIM == null || GUIM.touchCamera == null)
		{
			return;
		}

		sRatio = ratio;

		// UPDATE CAMERA
		SetGuiCameraSize(GUIM);

		// Example: orthographic size 5.5 at 16:9 (about 1.778) gives cameraVOffset 0.5 and
		// cameraHOffset 5.5 * 1.778 - 7.5, about 2.28.
		cameraVOffset = GUIM.touchCamera.orthographicSize - 5f;
		cameraHOffset = GUIM.touchCamera.orthographicSize * sRatio - 7.5f;

		// With the same example sHeight is 11 and sWidth about 19.56, so the borders are about
		// ±9.78 horizontally and ±5.5 vertically.
		sHeight = GUIM.touchCamera.orthographicSize * 2;
		sWidth = sHeight * sRatio;

		borderLeft = -sWidth * 0.5f;
		borderRight = sWidth * 0.5f;
		borderBottom = -sHeight * 0.5f;
		borderTop = sHeight * 0.5f;

		// Anchors are fixed distances from the borders so they follow the screen edges whatever
		// the width; the constants are layout offsets for each element.
		topBarPos = new Vector2(0, borderTop - 5f);
		bottomBarPos = new Vector2(0, borderBottom + 5.02f);
		selectBackButtonPos
			= new Vector2(borderLeft + 7.15f, 0.15f);
		selectContinueButtonPos
			= new Vector2(borderRight, 0f);
		selectWindowStartPos
			= new Vector3(borderLeft + 3.56f, 10f, 0f);
		selectBarPos = new Vector2(borderLeft + buttonMargin * 2f, 0);
		playerHpBarPos = new Vector2(borderLeft + 1.7f, 0.04f);
		pauseButtonPos = new Vector2(borderLeft + 0.4f, -0.77f);
		actionBarPos = new Vector2(borderRight - buttonMargin * 2f, -0.03f);

		// The cover is optional; when it exists it receives the same four borders so it spans the
		// visible area.
		if (GuiCover.instance != null)
		{
			GuiCover.instance.SetCoverPos(
				borderLeft, borderRight, borderTop, borderBottom);
		}
	}

	/// <summary>
	/// Order matters: the touch camera and offsets must be updated before ResizeGUI, because every
	/// scene routine reads the static offsets set here.
	/// </summary>
	public static void ResizeUI()
	{
		if (CameraController.instance != null)
		{
			CameraController.instance.SetAspect();
		}
		if (GuiManager.instance != null)
		{
			SetUISize(GuiManager.instance);
		}

		ResizeGUI();
	}

	public static void ResizeGUI()
	{
		if (GuiManager.instance == null || GameManager.instance == null)
		{
			return;
		}

		// Nothing is laid out while data is loading; scenes outside the three listed cases are
		// also left untouched, and the select menu uses the in-game layout.
		if (GameManager.instance.gameScene == gameScenes.dataLoad)
		{
			return;
		}

		switch (GameManager.instance.gameScene)
		{
			case gameScenes.mainMenu:
				ResizeMainMenu(GuiManager.instance);
				break;
			case gameScenes.mapMenu:
				ResizeMapMenu(GuiManager.instance);
				break;
			case gameScenes.selectMenu:
				ResizeLevel(GuiManager.instance);
				break;
		}
	}

	/// <summary>
	/// The credits touch area is scaled by 2 - base / (base + offset): with cameraVOffset 0.5 on a
	/// wide screen that is 2 - 7.5 / 8 = 1.0625, and with no offsets the else branch gives exactly
	/// 1.
	/// </summary>
	public static void ResizeMainMenu(GuiManager GUIM)
	{
		//credit button touch area size
		if ((cameraHOffset != 0 || cameraVOffset != 0)
			&& cameraHOffset > cameraVOffset)
		{
			PrefabManager.instance.credits.localScale
				= new Vector3(
					1f + (1f - 7.5f / (7.5f + cameraVOffset)),
					1f + (1f - 7.5f / (7.5f + cameraVOffset)), 1f);
						
		}
		else
		{
			PrefabManager.instance.credits.localScale
				= new Vector3(
					1f + (1f - 5f / (5f + cameraHOffset)),
					1f + (1f - 5f / (5f + cameraHOffset)), 1f);
		}

		// Every move below adds the offset to the item's current position rather than to a stored
		// base position, so each call shifts the items again by the full offset.
		if (cameraHOffset != 0 || cameraVOffset != 0)
		{
			if (cameraHOffset > 0 || cameraVOffset > 0)
			{
				// The background becomes a square as wide as the screen and is raised by half its
				// excess height so that its bottom edge stays on the bottom border.
				PrefabManager.instance.mainMenuBG.localScale
					= new Vector3(sWidth, sWidth, 1f);
				PrefabManager.instance.mainMenuBG.localPosition
					= new Vector2(
						0,
						PrefabManager.instance.mainMenuBG.localScale.y / 2f
						- sHeight / 2);
			}

			PrefabManager.instance.mainMenuTopBar.position
				= new Vector2(0, cameraVOffset);
			PrefabManager.instance.mainMenuBottomBar.position
				= new Vector2(0, -cameraVOffset);

			PrefabManager.instance.settingsButton.transform.localPosition
				= new Vector2(
					PrefabManager.instance.settingsButton
						.transform.localPosition.x - cameraHOffset,
					PrefabManager.instance.settingsButton
						.transform.localPosition.y);
			PrefabManager.instance.facebookButton.localPosition
				= new Vector2(
					PrefabManager.instance.facebookButton.localPosition.x
					+ cameraHOffset,
					PrefabManager.instance.facebookButton.localPosition.y);
			PrefabManager.instance.twitterButton.localPosition
				= new Vector2(
					PrefabManager.instance.twitterButton.localPosition.x
					+ cameraHOffset,
					PrefabManager.instance.twitterButton.localPosition.y);
			if (PrefabManager.instance.facebookSignIn != null)
			{
				// When the player is signed in with both permissions the sign-in item gets layer 1
				// through GameManager.SetLayer and is not moved; otherwise it is shifted right
				// like the other social buttons, here in world space.
				if (DataManager.settings["facebook"] == 1
					&& ScoreManager.instance.FBIsLoggedIn()
					&& ScoreManager.instance.facebookFriendsPermission
					&& ScoreManager.instance.facebookPublishPermission)
				{
					GameManager.SetLayer(
						PrefabManager.instance.facebookSignIn.transform, 1);
				}
				else
				{
					PrefabManager.instance.facebookSignIn.transform.position
						= new Vector2(
							PrefabManager.instance.facebookSignIn
								.transform.position.x + cameraHOffset,
							PrefabManager.instance.facebookSignIn
								.transform.position.y);
				}
			}
			if (PrefabManager.instance.mailFeedbackButton != null)
			{
				PrefabManager.instance.mailFeedbackButton.localPosition
					= new Vector2(
						PrefabManager.instance.mailFeedbackButton
							.localPosition.x - cameraHOffset,
						PrefabManager.instance.mailFeedbackButton
							.localPosition.y);
			}
			if (PrefabManager.instance.googlePlayButton != null)
			{
				PrefabManager.instance.googlePlayButton.localPosition
					= new Vector2(
						PrefabManager.instance.googlePlayButton.localPosition.x
							- cameraHOffset,
						PrefabManager.instance.googlePlayButton.localPosition.y);
			}
			if (PrefabManager.instance.googlePlayConnectButton != null)
			{
				PrefabManager.instance.googlePlayConnectButton.localPosition
					= new Vector2(
						PrefabManager.instance.googlePlayConnectButton
							.localPosition.x - cameraHOffset,
						PrefabManager.instance.googlePlayConnectButton
							.localPosition.y);
			}
			if (PrefabManager.instance.amazonButton != null)
			{
				PrefabManager.instance.amazonButton.localPosition
					= new Vector2(
						PrefabManager.instance.amazonButton.localPosition.x
							- cameraHOffset,
						PrefabManager.instance.amazonButton.localPosition.y);
			}
			if (PrefabManager.instance.amazonConnectButton != null)
			{
				PrefabManager.instance.amazonConnectButton.localPosition
					= new Vector2(
						PrefabManager.instance.amazonConnectButton
							.localPosition.x - cameraHOffset,
						PrefabManager.instance.amazonConnectButton.localPosition.y);
			}
		}
	}

	/// <summary>
	/// Only runs when the view differs from the baseline. Toolbar buttons move left by
	/// cameraHOffset and the counters, gallery, upgrade, endless and shop buttons move right,
	/// keeping them at the screen edges; these moves are also relative to current positions.
	/// </summary>
	public static void ResizeMapMenu(GuiManager GUIM)
	{
		if (cameraHOffset != 0 || cameraVOffset != 0)
		{
			//toolbar positions
			PrefabManager.instance.mapBackButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapBackButton.transform.position.x
						- cameraHOffset,
					PrefabManager.instance.mapBackButton.transform.position.y,
					PrefabManager.instance.mapBackButton.transform.position.z);

			PrefabManager.instance.inviteFriendsButton.transform.position
				= new Vector3(
					PrefabManager.instance.inviteFriendsButton.transform
						.position.x - cameraHOffset,
					PrefabManager.instance.inviteFriendsButton.transform
						.position.y,
					PrefabManager.instance.inviteFriendsButton.transform
						.position.z);

			PrefabManager.instance.mapSettingsButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapSettingsButton.transform.position.x
						- cameraHOffset,
					PrefabManager.instance.mapSettingsButton.transform.position.y,
					PrefabManager.instance.mapSettingsButton.transform.position.z);

			PrefabManager.instance.mapScoreButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapScoreButton.transform.position.x
						- cameraHOffset,
					PrefabManager.instance.mapScoreButton.transform.position.y,
					PrefabManager.instance.mapScoreButton.transform.position.z);

			PrefabManager.instance.mapAchievementButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapAchievementButton.transform.position.x
						- cameraHOffset,
					PrefabManager.instance.mapAchievementButton.transform.position.y,
					PrefabManager.instance.mapAchievementButton.transform.position.z);

			PrefabManager.instance.buyUnlockMapButton.transform.position
				= new Vector3(
					PrefabManager.instance.buyUnlockMapButton.transform.position.x
						- cameraHOffset,
					PrefabManager.instance.buyUnlockMapButton.transform.position.y,
					PrefabManager.instance.buyUnlockMapButton.transform.position.z);

			PrefabManager.instance.buyUnlockMapWinterButton.transform.position
				= new Vector3(
					PrefabManager.instance.buyUnlockMapWinterButton.transform.position.x
					- cameraHOffset,
					PrefabManager.instance.buyUnlockMapWinterButton.transform.position.y,
					PrefabManager.instance.buyUnlockMapWinterButton.transform.position.z);

			PrefabManager.instance.dailyWindowButton.transform.position
				= new Vector3(
					PrefabManager.instance.dailyWindowButton.transform.position.x
					- cameraHOffset,
					PrefabManager.instance.dailyWindowButton.transform.position.y,
					PrefabManager.instance.dailyWindowButton.transform.position.z);

			PrefabManager.instance.mapLeafAmount.transform.parent.position
				= new Vector3(
					PrefabManager.instance.mapLeafAmount.transform.parent.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapLeafAmount.transform.parent.position.y,
					PrefabManager.instance.mapLeafAmount.transform.parent.position.z);
			PrefabManager.instance.mapAcornAmount.transform.parent.position
				= new Vector3(
					PrefabManager.instance.mapAcornAmount.transform.parent.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapAcornAmount.transform.parent.position.y,
					PrefabManager.instance.mapAcornAmount.transform.parent.position.z);
			PrefabManager.instance.mapTreeAmount.transform.parent.position
				= new Vector3(
					PrefabManager.instance.mapTreeAmount.transform.parent.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapTreeAmount.transform.parent.position.y,
					PrefabManager.instance.mapTreeAmount.transform.parent.position.z);

			GalleryManager.instance.galleryButton.transform.position
				= new Vector3(
					GalleryManager.instance.galleryButton.transform.position.x
						+ cameraHOffset,
					GalleryManager.instance.galleryButton.transform.position.y,
					GalleryManager.instance.galleryButton.transform.position.z);

			PrefabManager.instance.mapUpgradeButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapUpgradeButton.transform.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapUpgradeButton.transform.position.y,
					PrefabManager.instance.mapUpgradeButton.transform.position.z);

			PrefabManager.instance.mapEndlessButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapEndlessButton.transform.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapEndlessButton.transform.position.y,
					PrefabManager.instance.mapEndlessButton.transform.position.z);

			PrefabManager.instance.mapShopButton.transform.position
				= new Vector3(
					PrefabManager.instance.mapShopButton.transform.position.x
						+ cameraHOffset,
					PrefabManager.instance.mapShopButton.transform.position.y,
					PrefabManager.instance.mapShopButton.transform.position.z);

			//scale up windows and achievements
			PrefabManager.instance.sCamera.orthographicSize
				= GUIM.touchCamera.orthographicSize;

			// On screens wider than they are tall relative to the baseline, every window shares
			// one scale from the vertical offset. Otherwise the scale comes from the horizontal
			// offset: with cameraHOffset 2.28, 2 - 5 / 7.28 is about 1.313, which is clamped to
			// 1.05 for most windows while both shop windows take the full 1.313.
			if (cameraHOffset > cameraVOffset)
			{
				Vector3 scale
					= new Vector3(
						1f + (1f - 7.5f / (7.5f + cameraVOffset)),
						1f + (1f - 7.5f / (7.5f + cameraVOffset)), 1f); 
				PrefabManager.instance.sWindow.localScale = scale;
				DailyRewardManager.instance.window.localScale = scale;
				AchieveManager.instance.window.localScale = scale;
				InviteFriends.instance.window.localScale = scale;
				GalleryManager.instance.transform.localScale = scale;

				if (GUIM.shopAcornWindow != null)
				{
					GUIM.shopAcornWindow.transform.localScale = scale;
				}
				if (GUIM.shopLeafWindow != null)
				{
					GUIM.shopLeafWindow.transform.localScale = scale;
				}
				PrefabManager.instance.upgradeWindow.localScale = scale;
			}
			else
			{
				float clampedScale
					= Mathf.Clamp(1f + (1f - 5f / (5f + cameraHOffset)),
						1f, 1.05f);
				float scaleRatio = 1f + (1f - 5f / (5f + cameraHOffset));

				Vector3 clampScale
					= new Vector3(clampedScale, clampedScale, 1f); 
				Vector3 scaleUp
					= new Vector3(scaleRatio, scaleRatio, 1f);

				PrefabManager.instance.sWindow.localScale = clampScale;
				DailyRewardManager.instance.window.localScale = clampScale;
				AchieveManager.instance.window.localScale = clampScale;
				InviteFriends.instance.window.localScale = clampScale;
				GalleryManager.instance.transform.localScale = clampScale;

				if (GUIM.shopAcornWindow != null)
				{
					GUIM.shopAcornWindow.transform.localScale = scaleUp;
				}
				if (GUIM.shopLeafWindow != null)
				{
					GUIM.shopLeafWindow.transform.localScale = scaleUp;
				}
				PrefabManager.instance.upgradeWindow.localScale = clampScale;
			}

			//resize windows
			if (PrefabManager.instance.sCamera != null)
			{
				// The window camera's viewport spans the scaled window's horizontal extent, from x
				// = -7.5 * scale + 0.34 to 7.5 * scale - 0.34, over the full screen height.
				Vector3 viewportPoint1
					= GUIM.touchCamera.WorldToViewportPoint(
						new Vector3((-7.5f * PrefabManager.instance.sWindow.localScale.x) + 0.34f, 0, 0));
				Vector3 viewportPoint2
					= GUIM.touchCamera.WorldToViewportPoint(
						new Vector3((7.5f * PrefabManager.instance.sWindow.localScale.x) - 0.34f, 0, 0));
				
				PrefabManager.instance.sCamera.rect
					= new Rect(
						viewportPoint1.x, 0,
						viewportPoint2.x - viewportPoint1.x, 1);
			}

			if (PrefabManager.instance.aCamera != null)
			{
				if (cameraHOffset > cameraVOffset)
				{
					Vector3 viewportPoint
						= GUIM.touchCamera.WorldToViewportPoint(
							new Vector3(0f,
								-4.6f * AchieveManager.instance.window.localScale.y
								, 0));
					
					// The viewport starts at the height of y = -4.6 times the window's vertical
					// scale and keeps its previous top; the orthographic size is then multiplied,
					// not set, so repeated calls compound it.
					PrefabManager.instance.aCamera.rect
						= new Rect(0, viewportPoint.y, 1,
							PrefabManager.instance.aCamera.rect.height - viewportPoint.y);

					PrefabManager.instance.aCamera.orthographicSize
						*= AchieveManager.instance.window.localScale.y;
				}
				else
				{
					// Same as above but with the achievement window scale reduced to 90 percent.
					Vector3 viewportPoint
						= GUIM.touchCamera.WorldToViewportPoint(
							new Vector3(0f,
								-4.6f * (AchieveManager.instance.window.localScale.y * 0.9f)
								, 0));
					
					PrefabManager.instance.aCamera.rect
						= new Rect(0, viewportPoint.y, 1,
							PrefabManager.instance.aCamera.rect.height - viewportPoint.y);

					PrefabManager.instance.aCamera.orthographicSize
						*= AchieveManager.instance.window.localScale.y * 0.9f;
				}
			}

			if (GalleryManager.instance.galleryCamera != null)
			{
				// Ratio of the current orthographic size to the baseline 5, times the gallery
				// window's horizontal scale; with 5.5 and 1.05 it is 1.1 * 1.05 = 1.155.
				float ratio
					= GUIM.touchCamera.orthographicSize / 5
						* GalleryManager.instance.window.localScale.x;
				//from -7.5f to 7.5f
				Vector3 viewportPoint1
					= GUIM.touchCamera.WorldToViewportPoint(
						new Vector3((-7.5f * GalleryManager.instance.transform.localScale.x) + 0.19f, 0, 0));
				// The second point also takes the scaled bottom edge as its y, which the else
				// branch below uses for the rect height.
				Vector3 viewportPoint2
					= GUIM.touchCamera.WorldToViewportPoint(
						new Vector3((7.5f * GalleryManager.instance.transform.localScale.x) - 0.19f, (-sHeight * 0.5f * GalleryManager.instance.transform.localScale.y), 0));

				if (cameraHOffset > cameraVOffset)
				{
					GalleryManager.instance.galleryCamera.transform.localPosition
						= new Vector3(
							GalleryManager.instance.galleryCamera.transform.localPosition.x,
							GalleryManager.instance.galleryCamera.transform.localPosition.y - (cameraVOffset * 0.5f),
							GalleryManager.instance.galleryCamera.transform.localPosition.z);
				}
				else
				{
					// In this branch the gallery camera also moves along x by half of
					// cameraVOffset, not cameraHOffset.
					GalleryManager.instance.galleryCamera.transform.localPosition
						= new Vector3(
							GalleryManager.instance.galleryCamera.transform.localPosition.x - (cameraVOffset * 0.5f),
							GalleryManager.instance.galleryCamera.transform.localPosition.y - (cameraVOffset * 0.5f),
							GalleryManager.instance.galleryCamera.transform.localPosition.z);
				}

				if (cameraHOffset > cameraVOffset)
				{
					// The height grows by the gallery's vertical scale, capped at 2 percent.
					GalleryManager.instance.galleryCamera.rect
						= new Rect(
							viewportPoint1.x, 0,
							viewportPoint2.x - viewportPoint1.x,
							GalleryManager.instance.galleryCamera.rect.height * Mathf.Clamp(GalleryManager.instance.transform.localScale.y, 1, 1.02f));
				}
				else
				{
					GalleryManager.instance.galleryCamera.rect
						= new Rect(
							viewportPoint1.x, 0,
							viewportPoint2.x - viewportPoint1.x,
							GalleryManager.instance.galleryCamera.rect.height - viewportPoint2.y);
				}

				// Multiplied rather than set, so the zoom compounds on each call.
				GalleryManager.instance.galleryCamera.orthographicSize *= ratio;
			}
		}
	}

	/// <summary>
	/// Runs only when the view differs from the baseline and all four level elements exist. The
	/// tooltips move outward toward their screen edges and the pause window moves up by
	/// cameraVOffset, each relative to its current position.
	/// </summary>
	public static void ResizeLevel(GuiManager GUIM)
	{
		if ((cameraHOffset != 0 || cameraVOffset != 0) &&
			PrefabManager.instance.tooltipRight != null &&
			PrefabManager.instance.tooltipLeft != null &&
			PrefabManager.instance.pauseWindow != null &&
			PrefabManager.instance.finalWave != null)
		{
			PrefabManager.instance.tooltipRight.localPosition
				= new Vector2(
					PrefabManager.instance.tooltipRight.localPosition.x
						+ cameraHOffset,
					PrefabManager.instance.tooltipRight.localPosition.y);
			
			PrefabManager.instance.tooltipLeft.localPosition
				= new Vector2(
					PrefabManager.instance.tooltipLeft.localPosition.x
						- cameraHOffset,
					PrefabManager.instance.tooltipLeft.localPosition.y);
			
			PrefabManager.instance.pauseWindow.transform.position
				= new Vector3(
					PrefabManager.instance.pauseWindow.transform.position.x,
					PrefabManager.instance.pauseWindow.transform.position.y
						+ cameraVOffset,
					PrefabManager.instance.pauseWindow.transform.position.z);
					
			// The final-wave grandparent grows by a fifth of cameraHOffset on both axes: with 2.28
			// a scale of 1 becomes about 1.456; z is set to 1.
			PrefabManager.instance.finalWave.transform.parent.parent.localScale
				= new Vector3(
					PrefabManager.instance.finalWave.transform.parent.parent.localScale.x
						+ (cameraHOffset * 0.2f),
					PrefabManager.instance.finalWave.transform.parent.parent.localScale.y
						+ (cameraHOffset * 0.2f), 1f);
		}
	}
}
