/*
 * Shows modal pop-ups by giving the shared pop-up button a texture from Resources and new release
 * handlers, dimming the screen with the fade material and raising buttonLayer. PopUpHide undoes
 * this and, when given a type, stores the close time in PlayerPrefs. CheckPopUp reads those stored
 * values and DataManager.popUpDate to decide when the facebook pop-up or the rate window comes
 * back. Confirm windows push the current buttonLayer onto a history list and save the back-button
 * procedure, and restore both on close, so each show needs a matching hide. The rest is helpers:
 * digit arrays, two text wrappers, notification badges, animation while paused, and the S purchase
 * windows.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

public partial class GuiManager : MonoBehaviour
{
	// show popUp
	// popUpType - 0 - facebook
	//			 - 1 - rate
	//			 - 2 - games
	//			 - 3 - version
	// objectType - what ObjectType is it, applicable for popUpType 2
	internal void PopUpShow(int popUpType, int objectType = -1)
	{
		// Does nothing when the pop-up prefab is missing or a pop-up is already up; popUpShowing
		// is set further down and cleared only by PopUpHide.
		if (PrefabManager.instance.popUpButton != null && !popUpShowing)
		{
			// Cleared here so the release handlers below can record that a click happened.
			popUpClicked = false;
			// Each popUp sets its own handlers on the shared popUp buttons, replacing the last one's.
			switch (popUpType)
			{
			case 0: // facebook
				// The texture goes on sharedMaterial, so every renderer using that material shows
				// it too.
				PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture =
					(Texture)Resources.Load("PopUp/PopUp_Facebook", typeof(Texture));

				// A missing texture resource returns from the whole method, not just the switch,
				// so no fade, no move and popUpShowing stays false.
				if (PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture == null)
				{
					return;
				}

				// Release handler for the facebook pop-up; it also turns facebook on in settings
				// and starts the login.
				PrefabManager.instance.popUpButton.onReleaseProcedure =
					delegate
					{
						instance.popUpClicked = true;
						
						// The settings toggle runs only while facebook is not yet 1, so the
						// settings button flips to match the value set below.
						if (DataManager.settings["facebook"] != 1 && 
							PrefabManager.instance.facebookSettingsButton != null && 
							instance.buttonList.ContainsKey(PrefabManager.instance.facebookSettingsButton))
						{
							instance.buttonList[PrefabManager.instance.facebookSettingsButton].SettingsButtonsToggle();
						}
						if (DataManager.settings["facebookGift"] == 0)
						{
							ScoreManager.instance.FBLoginReward = true;
						}
						ScoreManager.instance.showFacebookLoginWindow = true;
						DataManager.settings["facebook"] = 1;
						DataManager.settings["facebookQuestion"] = 1;

						// Storing -1 marks the pop-up as clicked, and CheckPopUp skips it from
						// then on.
						instance.SavePopUpDate(popUpType, -1);
						DataManager.instance.SaveSettings();
						// Called without a type, so PopUpHide does not overwrite the -1 just saved
						// with a timestamp.
						instance.PopUpHide();
						ScoreManager.instance.askForFBPublishPermssion = true;
						ScoreManager.instance.CallFBLogin();
					};
				break;
			case 1: // rate game
				// main button
				PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture =
					(Texture)Resources.Load("PopUp/PopUp_Rate", typeof(Texture));

				if (PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture == null)
				{
					return;
				}

				// Rate handler: saves -1 and opens a review page, but does not hide the pop-up.
				PrefabManager.instance.popUpButton.onReleaseProcedure =
					delegate
					{
						popUpClicked = true;

						SavePopUpDate(popUpType, -1);

						if (DataManager.androidPlatform == androidPlatforms.samsung)
						{
							// Each store first tries its own review URL and falls back to its web
							// URL only if OpenURL throws.
							try
							{
								Application.OpenURL(DataManager.samsungReviewURL);
							}
							catch (Exception)
							{
								Application.OpenURL(DataManager.samsungReviewURLWeb);
							}
						}
						else if (DataManager.androidPlatform == androidPlatforms.amazon)
						{
							try
							{
								Application.OpenURL(DataManager.amazonReviewURL);
							}
							catch (Exception)
							{
								Application.OpenURL(DataManager.amazonReviewURLWeb);
							}
						}
						else
						{
							try
							{
								Application.OpenURL(DataManager.reviewURL);
							}
							catch (Exception)
							{
								Application.OpenURL(DataManager.reviewURLWeb);
							}
						}
					};

				// feeback button if exists
				if (PrefabManager.instance.popUpFeedback != null)
				{
					// Turned on only while a pop-up uses it; PopUpHide turns it off again.
					PrefabManager.instance.popUpFeedback.gameObject.SetActive(true);

					PrefabManager.instance.popUpFeedback.onReleaseProcedure =
						delegate
						{
							popUpClicked = true;

							SavePopUpDate(popUpType, -1);

							Application.OpenURL(DataManager.feedbackUrl);
						};
				}
				break;
			case 2: // more games
				// The cast turns objectType into that enum member's name for the resource path, or
				// into the plain number if no member matches; with the default -1 the path is
				// "PopUp/PopUp_-1".
				PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture =
					(Texture)Resources.Load("PopUp/PopUp_" + (objectTypes)objectType, typeof(Texture));

				if (PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture == null)
				{
					return;
				}

				PrefabManager.instance.popUpButton.onReleaseProcedure =
					delegate
					{
						instance.popUpClicked = true;

						// Opens the S window for this object type; this handler saves no pop-up
						// date.
						instance.ToggleSWindow(Scat.u, objectType, true, true);
					};
				break;
			case 3: // version
				PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture =
					(Texture)Resources.Load("PopUp/PopUp_version", typeof(Texture));

				if (PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture == null)
				{
					return;
				}

				PrefabManager.instance.popUpButton.onReleaseProcedure =
					delegate
					{
						popUpClicked = true;

						// Closes without a type, so no date is stored for the version pop-up.
						PopUpHide();
					};

				// feeback button if exists
				if (PrefabManager.instance.popUpFeedback != null)
				{
					PrefabManager.instance.popUpFeedback.gameObject.SetActive(true);

					PrefabManager.instance.popUpFeedback.onReleaseProcedure =
						delegate
						{
							popUpClicked = true;

							Application.OpenURL(DataManager.feedbackUrl);
						};
				}

				// hide version popUp for the future
				DataManager.settings["versionPopUp"] = 0;
				// The setting is cleared and saved as soon as the pop-up is shown, before any
				// click.
				DataManager.instance.SaveSettings();
				break;
			}

			// turn on fade screen
			PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0.8f);
			PrefabManager.instance.fadeScreen.gameObject.layer = 25;

			// move down popUp prefab
			PrefabManager.instance.popUpButton.transform.parent.position = new Vector3(0, 0, -2);
			popUpShowing = true;
			// PopUpHide drops this back to 25 unless layer 30 is active or a shop window is open.
			buttonLayer = 26;
			// Keeps CheckPopUp from showing anything for the next 20 minutes.
			DataManager.popUpDate = DateTime.Now.AddMinutes(20);
		
			// close button
			if (PrefabManager.instance.popUpCloseButton != null)
			{
				PrefabManager.instance.popUpCloseButton.onReleaseProcedure =
					delegate
					{
						// Passing the type makes PopUpHide store the current time, so CheckPopUp
						// waits three days before showing it again.
						instance.PopUpHide(popUpType);
					};
			}
		}
	}

	void SavePopUpDate(int popUpType, int sec)
	{
		// The key uses the enum member's name; sec is either -1 for clicked or a
		// GameManager.getTime() value, which CheckPopUp compares in seconds.
		PlayerPrefs.SetInt("PopUpDate" + (popUpTypes)popUpType, sec);
		PlayerPrefs.Save();
	}

	// hide popup
	internal void PopUpHide(int popUpType = -1)
	{
		// hide back
		if (PrefabManager.instance.popUpButton != null && PrefabManager.instance.popUpButton.transform.parent != null)
		{
			// y == 0 means the pop-up is currently shown; otherwise only the bookkeeping below
			// runs.
			if (PrefabManager.instance.popUpButton.transform.parent.position.y == 0)
			{
				PrefabManager.instance.popUpButton.transform.parent.position = new Vector3(0, 22, -2);
				PrefabManager.instance.popUpButton.thisMesh.GetComponent<Renderer>().sharedMaterial.mainTexture = null;

				PrefabManager.instance.fadeScreen.gameObject.layer = 1;
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);

				// feeback button if exists
				if (PrefabManager.instance.popUpFeedback != null)
				{
					PrefabManager.instance.popUpFeedback.gameObject.SetActive(false);
				}
			}
		}

		// The default -1 means no date is stored.
		if (popUpType != -1)
		{
			SavePopUpDate(popUpType, GameManager.getTime());
		}

		popUpShowing = false;

		if (buttonLayer != 30 && !shopAcornWindow.windowOpen && !shopLeafWindow.windowOpen)
		{
			buttonLayer = 25;
		}
	}

	internal IEnumerator ResetTextColor(TextMesh textMesh)
	{
		// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the colour is not reset.
		yield return new WaitForSeconds(0.8f);

		// A property block overrides the colour on this renderer only and leaves the shared
		// material untouched.
		MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
		materialProperty.SetColor("_Color", colorYellow);
		textMesh.GetComponent<Renderer>().SetPropertyBlock(materialProperty);
	}

	#region List/Array/toDigits functions
	/// <summary>
	/// Fills from the right and pads with leading zeros: 42 with length 4 gives [0,0,4,2]; extra
	/// high digits are dropped, so 12345 with length 3 gives [3,4,5].
	/// </summary>
	internal static int[] ToDigitArray(int n, int length)
	{
		int[] nums = new int[length];
		for (int i = 0; i < nums.Length; i++)
		{
			nums[nums.Length - i - 1] = n % 10;
			n = n / 10;
		}

		return nums;
	}

	static int GetDigitArrayLength(int n)
	{
		if (n == 0)
		{
			return 1;
		}
		// 999 gives Log10 of about 2.9996, truncated to 2, so 3 digits; 1000 gives 3, so 4 digits.
		return 1 + (int)Math.Log10(n);
	}
	#endregion


	// deletes all level gui objects
	internal void ClearGui()
	{
		// Children are copied to a list first because reparenting them while looping over
		// this.transform would change the collection being looped over.
		List<Transform> objectsList = new List<Transform>();
		foreach (Transform child in this.transform)
		{
			objectsList.Add(child);
		}
		foreach (Transform child in objectsList)
		{
			GameManager.SetLayer(child, 1);
			child.transform.SetParent(PrefabManager.instance.trash, false);
			child.gameObject.SetActive(false);
		}
		objectsList.Clear();

		// level bar vars
		topBarContainer = null;
		bottomBarContainer = null;

		selectTopBar = null;
		selectBottomBar = null;

		unitSelectWindow = null;
		unitSelectBar = null;
		unitSelectedButtons = null;

		actionSelectWindow = null;
		actionSelectBar = null;
		actionSelectedButtons = null;

		selectContinueButton = null;

		// gui buttons tables
		activeUnitButtonTable.Clear();
		activeActionButtonTable.Clear();
		selectedUnitButtonTable.Clear();
	}

	#region Text functions
	// wraps text into lines
	internal static void WrapText(TextMesh textMesh, string text, float lineLength)
	{
		if (string.IsNullOrEmpty(text))
		{
			textMesh.text = string.Empty;
			return;
		}

		string[] words = null;

		// Chinese is split into single characters; other languages are split on spaces.
		if (DataManager.language == languages.cn)
		{
			words = new string[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				words[i] = text[i].ToString();
			}
		}
		else
		{
			 words = text.Split(new char[] { ' ' });
		}
		// Words are appended one at a time and the TextMesh is re-rendered after each so its
		// renderer bounds give the real width.
		string returnText = words[0];
		string previousWord = words[0];
		Renderer lineRenderer = textMesh.GetComponent<Renderer>();
		// Length of the space put in front of each word; Chinese mode puts none.
		int separator = DataManager.language == languages.cn ? 0 : 1;

		for (int i = 1; i < words.Length; i++)
		{
			if (DataManager.language == languages.cn)
			{
				returnText += words[i];
			} else
			{
				returnText += " " + words[i];
			}
			textMesh.text = returnText;
			if (lineRenderer.bounds.size.x > lineLength)
			{
				// English always breaks before the word that overflowed. Other languages move
				// listed punctuation to the new line together with the word before it. Chinese
				// example: "A","B","、" overflowing at "、" turns "AB、" into "A\nB、".
				if (DataManager.language == languages.en || 
					(words[i] != "." && words[i] != "," && words[i] != "!" && words[i] != "?" && words[i] != ")" && words[i] != "-"
					&& words[i] != ":" && words[i] != "、"))
				{
					// The cut also removes the separator in front of the word.
					returnText = returnText.Substring(0, returnText.Length - (words[i].Length + separator)) + "\n" + words[i];
				} else
				{
					// Cuts the word, its separator and the previous word, then puts both on the
					// new line; with spaces, "hi there !" becomes "hi \nthere!".
					returnText = returnText.Substring(0, returnText.Length - (words[i].Length + separator + previousWord.Length)) + "\n" + previousWord + words[i];
				}

				textMesh.text = returnText;
			}
			previousWord = words[i];
		}
	}

	// wraps text into lines
	// !!!use only on text without quotation marks!!!
	public static string WordWrap(string text, int width)
	{
		// Each line of the input is split on Environment.NewLine and cut into pieces of at most
		// width characters. Breaks go at the last whitespace found by BreakLine, and whitespace
		// after a break is skipped. Every output line, including the last, ends with a newline.
		// Example: "aaa bbb ccc" with width 7 gives "aaa bbb\nccc\n".
		int pos, next;
		StringBuilder sb = new StringBuilder();

		// Lucidity check
		if (width < 1)
		{
			return text;
		}

		// Parse each line of text
		for (pos = 0; pos < text.Length; pos = next)
		{
			// Find end of line
			int eol = text.IndexOf(Environment.NewLine, pos);

			if (eol == -1)
			{
				// The last line has no newline, so it runs to the end of the text.
				next = eol = text.Length;
			}
			else
			{
				next = eol + Environment.NewLine.Length;
			}

			// Copy this line of text, breaking into smaller lines as needed
			if (eol > pos)
			{
				do
				{
					int len = eol - pos;

					if (len > width)
					{
						// len > width means pos + width is still inside the line, so BreakLine can
						// read text[pos + max].
						len = BreakLine(text, pos, width);
					}

					sb.Append(text, pos, len);
					sb.Append(Environment.NewLine);

					// Trim whitespace following break
					pos += len;

					while (pos < eol && Char.IsWhiteSpace(text[pos]))
					{
						pos++;
					}
				} while (eol > pos);
			}
			else
			{
				// Keeps empty lines.
				sb.Append(Environment.NewLine);
			} // Empty line
		}

		return sb.ToString();
	}

	// finds the best split text position for the WoardWrap algorythm
	static int BreakLine(string text, int pos, int max)
	{
		// Find last whitespace in line
		int i = max;

		// Searches backward from index max, the first character that no longer fits. With no
		// whitespace the line is cut hard at max, so "abcdefghij" with width 4 gives "abcd",
		// "efgh", "ij".
		while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
		{
			i--;
		}

		// If no whitespace found, break at maximum length
		if (i < 0)
		{
			return max;
		}

		// Find start of whitespace
		while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
		{
			i--;
		}

		// Return length of text before whitespace
		return i + 1;
	}
	#endregion

	#region Rate Window
	/// <summary>
	/// The parent of rateSubmitYes is the window root; it is shown only when its layer is 1,
	/// meaning hidden. Any other call hides it.
	/// </summary>
	internal void ToggleRateWindow(bool show = true)
	{
		if (PrefabManager.instance.rateSubmitYes.transform.parent != null)
		{
			if (show && PrefabManager.instance.rateSubmitYes.transform.parent.gameObject.layer == 1)
			{
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0.8f);

				PrefabManager.instance.fadeScreen.gameObject.layer = 25;
				GameManager.SetLayer(PrefabManager.instance.rateSubmitYes.transform.parent, 26);

				// The rate date is set to -1 when the window is shown, so CheckPopUp does not
				// offer it again, whatever the player answers.
				SavePopUpDate((int)popUpTypes.rate, -1);

				popUpShowing = true;

				DataManager.popUpDate = DateTime.Now.AddMinutes(30);
			}
			else
			{
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);

				PrefabManager.instance.fadeScreen.gameObject.layer = 1;
				GameManager.SetLayer(PrefabManager.instance.rateSubmitYes.transform.parent, 1);

				popUpShowing = false;

				// Goes back to the base layer 25 only when layer 30 is not active and no S,
				// upgrade or daily window is open.
				if (buttonLayer != 30 && !sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen)
				{
					buttonLayer = 25;
				}
			}
		}
	}

	public void RateWindowSubmit()
	{
		// Replaces the stars with the yes and no buttons and the feedback text; needs all of these
		// objects to be present.
		if (PrefabManager.instance.rateText != null && PrefabManager.instance.rateStars[0].transform.parent != null && PrefabManager.instance.rateSubmitNo != null && PrefabManager.instance.rateSubmitYes != null)
		{
			// hide stars
			GameManager.SetLayer(PrefabManager.instance.rateStars[0].transform.parent, 1);

			// show buttons
			PrefabManager.instance.rateSubmitNo.gameObject.SetActive(true);
			PrefabManager.instance.rateSubmitYes.gameObject.SetActive(true);

			// change text
			PrefabManager.instance.rateText.text = TextManager.GetText("share feedback");
		}
	}
	
	public void HideRateWindow()
	{
		ToggleRateWindow(false);
	}
	#endregion


	private void PlayAnimation(AnimationState state)
	{
		// Duplicates are skipped, so a state is stepped at most once per frame in Animate.
		if (!animationStates.Contains(state))
		{
			animationStates.Add(state);
		}
	}

	private void StopAnimation(AnimationState state)
	{
		if (animationStates.Contains(state))
		{
			animationStates.Remove(state);
		}
	}

	public IEnumerator Animate()
	{
		// The coroutine ends once the list is empty. Animation states are advanced by hand only
		// while timeScale is 0, using real time since the last frame.
		while (animationStates.Count > 0)
		{
			if (Time.timeScale == 0)
			{
				for (int i = 0; i < animationStates.Count; i++)
				{
					AnimationState state = (AnimationState)animationStates[i];

					state.weight = 1;
					state.enabled = true;
					state.time += Time.realtimeSinceStartup - lastRealTime;
				}
			}

			// Updated every frame, even when not paused, so the first paused frame adds only one
			// frame of time.
			lastRealTime = Time.realtimeSinceStartup;

			yield return new WaitForEndOfFrame();
		}
	}

	internal IEnumerator CustomUnpause(float sec)
	{
		newTouch = false;
		// Real time is used because scaled time stops while timeScale is 0.
		float stopTime = Time.realtimeSinceStartup + sec;

		// Ends on a new touch or after sec real seconds, whichever comes first, then resumes
		// normal time.
		while (!newTouch)
		{
			if (Time.realtimeSinceStartup > stopTime)
			{
				break;
			}
			yield return null;
		}
		Time.timeScale = 1;
	}

	// creates buttons amount near to own button
	internal TextMesh CreateNotifAmount(int amount, Vector3 pos)
	{
		// create notif amount instance near actual amount position
		Transform notifInstance = Instantiate(PrefabManager.instance.notifAmount, pos, Quaternion.identity);
		TextMesh notif = notifInstance.GetComponentInChildren<TextMesh>();
		// The badge is nudged up and left by amount; the checks add up, so 120 passes all three.
		notif.text = string.Empty + amount;
		// shift x position depending on lenght of string
		if (amount > 9)
		{
			notifInstance.position = new Vector3(notif.transform.position.x - 0.025f, notif.transform.position.y + 0.025f, notif.transform.position.z);
		}
		if (amount > 49)
		{
			notifInstance.position = new Vector3(notif.transform.position.x - 0.02f, notif.transform.position.y + 0.02f, notif.transform.position.z);
		}
		if (amount > 99)
		{
			notifInstance.position = new Vector3(notif.transform.position.x - 0.02f, notif.transform.position.y + 0.02f, notif.transform.position.z);
		}

		SetNotifTextSize(amount, notif);

		return notif;
	}

	// resize notif text, used when we changing its value
	internal void SetNotifTextSize(int amount, TextMesh notif)
	{
		// The badge background is looked up by name next to the text; without it nothing is
		// resized.
		Transform notifBackCircle = notif.transform.parent.Find("UIPinkCircle");

		if (notifBackCircle != null)
		{
			// Later checks overwrite earlier ones: 60 gets size 0.16 and scale (1.1,1,1). Values
			// of 9 or less leave the current size and scale as they are.
			if (amount > 9)
			{
				notifBackCircle.localScale = new Vector3(1, 0.9f, 1);
				notif.characterSize = 0.15f;
			}
			if (amount > 49)
			{
				notif.characterSize = 0.16f;
				notifBackCircle.localScale = new Vector3(1.1f, 1, 1);
			}
			if (amount > 99)
			{
				notif.characterSize = 0.15f;
				notifBackCircle.localScale = new Vector3(1.3f, 1.1f, 1);
			}
		}
	}

	internal void ToggleConfirmWindow(Transform window, bool show = false, int layer = 1)
	{
		if (window != null)
		{
			// Shows only for a layer above 1 that the window is not already on, so a repeated show
			// does not push twice.
			if (show && layer > 1 && window.gameObject.layer != layer)
			{
				GameManager.SetLayer(window, layer);

				if (aWindowOpen || dailyWindowOpen)
				{
					// While the a or daily window is open, this window's own FadeScreen goes to
					// layer 1 instead of the new layer.
					window.Find("FadeScreen").gameObject.layer = 1;
				}

				// save old button layer and set new one
				SetButtonLayer(layer, true);

				// save old back button procedure  and set new one
				instance.SaveBackButtonProcedure();
				// The back button now closes this window; only one earlier procedure is kept in
				// oldBackButtonProcedure.
				backButtonProcedure = delegate
				{
					ToggleConfirmWindow(window);
				};
			}
			else if (!show && window.gameObject.layer != 1)
			{
				GameManager.SetLayer(window, 1);

				// set old button layer
				SetOldButtonLayer();

				// set old back button procedure
				instance.SetOldBackButtonProcedure();
			}
		}
	}

	// button layers work
	internal void SetButtonLayer(int layer, bool save = false)
	{
		if (save)
		{
			// buttonLayerHistory works as a stack; SetOldButtonLayer pops its last entry.
			buttonLayerHistory.Add(buttonLayer);
		}

		buttonLayer = layer;
	}

	internal void SetOldButtonLayer()
	{
		if (buttonLayerHistory.Count > 0)
		{
			buttonLayer = buttonLayerHistory[buttonLayerHistory.Count - 1];
			buttonLayerHistory.RemoveAt(buttonLayerHistory.Count - 1);
		}
		else
		{
			// An empty history falls back to the base layer 25.
			buttonLayer = 25;
		}
	}

	// back button
	internal void SaveBackButtonProcedure()
	{
		// A null procedure is not saved, so the previously saved one stays.
		if (backButtonProcedure != null)
		{
			oldBackButtonProcedure = backButtonProcedure;
		}
	}

	internal void SetOldBackButtonProcedure()
	{
		backButtonProcedure = oldBackButtonProcedure;
		// Clears the saved slot after restoring, so a second restore sets the procedure to null.
		oldBackButtonProcedure = null;
	}

	void CheckPopUp()
	{
		if (DateTime.Now < DataManager.popUpDate)
		{
			return;
		}

		// A pop-up once clicked (-1) never comes back; a closed one comes back after three days.
		for (int popUpType = 0; popUpType < 2; popUpType++)
		{
			// Type 0 is facebook and 1 is rate; a missing key reads as 0, so both are due once
			// getTime() passes three days.
			int date = PlayerPrefs.GetInt("PopUpDate" + (popUpTypes)popUpType, 0);

			// Example: closed at time t, it comes back after t + 259200. The facebook pop-up also
			// needs facebook setting 0. Only the first due type is shown per call.
			if (date != -1 && GameManager.getTime() > date + 86400 * 3 && (popUpType == (int)popUpTypes.rate || DataManager.settings["facebook"] == 0))
			{
				if (popUpType == (int)popUpTypes.facebook)
				{
					PopUpShow((int)popUpTypes.facebook);
				}
				else
				{
					ToggleRateWindow();
				}
				return;
			}
		}
	}

	#region S windows
	// purchase waiting in the s confirm window for sConfirmBuy, and the item sFailedRetry buys again
	internal int sConfirmKind, sConfirmType;
	internal ButtonController sConfirmItem;
	internal string sFailedItem;

	internal void ToggleSConfirmWindow(bool show, ButtonController sItem, int objectKind, int objectType, float price)
	{
		// Show stores the item, kind and type for the buy handlers; hide only closes the window,
		// at layer 30.
		Transform window = thisTransform.Find("SConfirmWindow");

		if (show)
		{
			sConfirmItem = sItem;
			sConfirmKind = objectKind;
			sConfirmType = objectType;

			if (price == 0)
			{
				// A price of 0 means the price is looked up with SManager.GetP.
				price = SManager.GetP(objectType);
			}

			// The title is read by the object type's index in SManager.sList.
			window.Find("Text").GetComponent<TextMesh>().text = SManager.sData[GameManager.IndexOfInt(SManager.sList, objectType)]["title"] + "\n" + price;

			// Without enough acorns the window offers the acorn shop instead of the purchase.
			window.Find("Buy").gameObject.SetActive(DataManager.acornAmount >= price);
			window.Find("BuyAcorn").gameObject.SetActive(DataManager.acornAmount < price);
		}

		ToggleConfirmWindow(window, show, 30);
	}

	internal void ToggleSFailedWindow(bool show, string item, bool sVer)
	{
		Transform window = thisTransform.Find("SFailedWindow");

		if (show)
		{
			sFailedItem = item;
			// sVer picks the verification message instead of the general failure one.
			window.Find("Text").GetComponent<TextMesh>().text = sVer ? "The purchase could not be verified." : "The purchase failed.";
		}

		ToggleConfirmWindow(window, show, 30);
	}

	internal void ToggleSWaitWindow(bool show)
	{
		if (show)
		{
			PrefabManager.instance.sWaitText.text = "Please wait...";
		}

		// The text's parent is the wait window root.
		ToggleConfirmWindow(PrefabManager.instance.sWaitText.transform.parent, show, 30);
	}

	internal void sUpdateWaitText()
	{
		PrefabManager.instance.sWaitText.text = "Verifying purchase...";
	}

	internal void SpCWait(string orderId, string sku, string devp)
	{
		StartCoroutine(SpCWaitRoutine(orderId, sku, devp));
	}

	// A purchase the store completed but SManager.PC has not granted within 10 seconds counts as not verified.
	IEnumerator SpCWaitRoutine(string orderId, string sku, string devp)
	{
		// WaitForSeconds uses scaled time, so the 10 seconds do not pass while timeScale is 0.
		yield return new WaitForSeconds(10f);

		// Reports a failure only while SManager.key still equals devp; once key changes, this wait
		// does nothing.
		if (SManager.oid != orderId && SManager.key == devp)
		{
			SManager.PFailed(sku, true);
		}
	}

	internal void sItemActiveCheck(ButtonController sItem)
	{
		int unlockIndex = GameManager.IndexOfInt(DataManager.unlockList, (int)sItem.objectType);
		int specialIndex = GameManager.IndexOfInt(DataManager.specialUnlockList, (int)sItem.objectType);

		// Upgrades bought up to their max and special unlocks already owned can't be bought again.
		if ((unlockIndex >= 0 && DataManager.unlockDataList[unlockIndex]["amount"] >= DataManager.unlockDataList[unlockIndex]["max"]) || (specialIndex >= 0 && DataManager.specialUnlockDataList[specialIndex]["lv"] > 0))
		{
			sItem.DeActivateButton();
		}
		else
		{
			sItem.ActivateButton();
		}
	}

	internal void SetSItemText(ButtonController sItem)
	{
		// index is used as is; the type is expected to be in SManager.sList.
		int index = GameManager.IndexOfInt(SManager.sList, (int)sItem.objectType);

		if (sItem.textMesh != null)
		{
			sItem.textMesh.text = (string)SManager.sData[index]["title"];
		}

		if (sItem.sp != null)
		{
			// A formatted store price is used when there is one; otherwise the price from
			// SManager.GetP is shown.
			if (SManager.hardCurrFormatedPrice.ContainsKey((int)sItem.objectType))
			{
				sItem.UpdateHardPrice();
			}
			else
			{
				sItem.sp.text = string.Empty + SManager.GetP((int)sItem.objectType);
			}
		}
	}

	internal void sItemAmountCheck(ButtonController sItem)
	{
		int index = GameManager.IndexOfInt(DataManager.inventoryList, (int)sItem.objectType);

		// Items not in the inventory keep their current amount.
		if (index >= 0)
		{
			sItem.powerUpAmount = DataManager.inventoryData[index]["amount"];
			sItem.TogglePowerUp();
		}
	}
	#endregion
}
