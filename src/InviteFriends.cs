using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InviteFriends : MonoBehaviour {

	internal static InviteFriends instance;

	public Transform window;
	public Renderer title;
	public TextMesh rewardAmountText;
	public ButtonController closeButton;
	public ButtonController inviteButton;
	public ButtonController selectAllButton;
	public Transform itemContainer;
	public TextMesh selectedFriendsAmountText;
	public TextMesh retrieveFriendsText;

	public Transform rewardWindow;
	public ButtonController rewardWindowRetry;
	public ButtonController rewardWindowClose;
	public ButtonController rewardWindowAccept;
	public Transform rewardWindowsRewardDisplay;
	public TextMesh rewardWindowAmountText;
	public TextMesh rewardWindowText;

	internal bool openWindowCallback;

	private int maxInviteAmount = 50;
	
	public ButtonController inviteItem;

	private List<ButtonController> inviteItemList = new List<ButtonController> ();
	private List<int> selectedFriends = new List<int> ();

	private List<Dictionary <string, string>> friendsData = new List<Dictionary <string, string>> ();

	private int rewardAmount;
	private int inviteValue = 5;

	internal int inviteResultAmount;

	internal bool inviteFinished;

	private bool retrievingFriends;
	
	public void Awake(){
		OwnAwake();
	}

	private void OwnAwake(){
		if(null == instance){
			instance = this;
		} else {
			//destroy this
			Destroy(gameObject);
		}
	}


	internal void PrepareWindow(){

		MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
		propBlock.SetColor("_Color", GuiManager.colorBrown);
		title.SetPropertyBlock(propBlock);

		if(DataManager.settings["facebook"]==1 && Facebook.Unity.FB.IsLoggedIn){
			InitateFriendsList();
		} else {
			ShowLogin();
		}
	}

	private void ShowLogin(){
		retrieveFriendsText.text = "You need to login to Facebook before\nyou can ask friends for help.";
		GameManager.SetLayer(retrieveFriendsText.transform, 25);
	}


	private void InitateFriendsList(){

		//empty selected list
		selectedFriends.Clear();
		//update selected friends amount text
		selectedFriendsAmountText.text = "Selected: 0";

		//update reward amount
		rewardAmountText.text = "+0";

		//deattivate invite button
		inviteButton.DeActivateButton();

		//check if item container has items in it
		if(itemContainer.childCount > 0){
			// Old items must go before CreateList adds new ones, since GetDragLimit reads every
			// child of the container.
			DeleteOldItems();
		}

		//retrieve friends
		GetFacebookFriends();


		//check if you already retrieved facebook friends list
		if(friendsData.Count > 0){

			//create list with invite items
			CreateList();

		} else {

			//disable select all button while trying to retrieve friend data
			selectAllButton.DeActivateButton();

			//retrieve friends
			RetrieveFriends();
		}

	}

	private void GetFacebookFriends(){
		
		//check if new facebook friends data was retrieved
		if(ScoreManager.instance.facebookNewFriendsData && ScoreManager.instance.facebookFriends!=null && ScoreManager.instance.facebookFriends.Count>0){
			// Takes the manager's list itself; the filtering and later removals change the list
			// ScoreManager holds as well.
			friendsData = ScoreManager.instance.facebookFriends;
			// Cleared so the same data is not filtered and taken again on the next refresh.
			ScoreManager.instance.facebookNewFriendsData = false;
			FilterFriendsData();
		}
	}

	private void FilterFriendsData(){
		int result = -1;
		string inviteName = string.Empty;

		//first filter it for people you have invited and sagas that are already playing
		//do this for all facebook friends
		for(int i=friendsData.Count-1;i>-1;i--){

			//filter name
			inviteName = friendsData[i]["name"].Replace(" ", string.Empty);
			// Names are compared with spaces removed and cut to 15 characters, the same key SaveN
			// stores, so a friend saved there is found again here.
			if(inviteName.Length>15){
				inviteName = inviteName.Remove(15);
			}
			// Any stored entry that starts with this key drops the friend; stored entries carry a
			// time suffix, so only a prefix match can find them.
			result = GameManager.FindStartsWith(DataManager.facebookN, inviteName);
			if(result >= 0){
				friendsData.RemoveAt(i);
			}
		}
	}

	private void CreateList(){

		//check if you found some friends
		if(friendsData.Count>0){
			//set parent container layer to layer 1
			GameManager.SetLayer(itemContainer, 1);

			float rowY = 0.0f;

			//initial values
			float leftX = -2.98f;
			float rightX = 2.36f;
			// Items fill two columns: x alternates between -2.98 and 2.36, and each row moves 1.14
			// down after the right item, so item 4 sits at (-2.98, -2.28).
			float columnX = leftX;

			//do this for all facebook friends and create invite item from prefab
			for(int i=0;i<friendsData.Count;i++){
				//create item
				CreateItem(i, rowY, columnX);
				//switch from left to right
				if(columnX == leftX){
					columnX = rightX;
				} else {
					columnX = leftX;
					// The row offset is passed as the item's y position; more rows push the drag
					// limit lower.
					rowY -= 1.14f;
				}
			}

			//set retrieve friends text to layer 1
			GameManager.SetLayer(retrieveFriendsText.transform, 1);

			//set parent container and children to the correct layer + collider
			GameManager.SetLayer(itemContainer, 28);

			//activate select all button
			selectAllButton.ActivateButton();

			// Drag limits depend on the item count, so they are recomputed when the list is built
			// while the window is open.
			if(GuiManager.instance.inviteFriendsWindowOpen){
				SetDrag();
			}
		}
	}

	private void RetrieveFriends(){

		//check if you are not retrieving friends at the moment
		if(!retrievingFriends){
			StartCoroutine(RetrieveFriendsWait());
		}
	}

	private IEnumerator RetrieveFriendsWait(){

		retrievingFriends = true;

		string message = "Retrieving your friends from Facebook\nplease wait";
		string timerText = ".";
		string dot = ".";
		int timer = 0;

		//set retrieve friends text to correct layer
		GameManager.SetLayer(retrieveFriendsText.transform, 25);

		// Stops polling once the scene is no longer the map menu.
		while(GameManager.instance.gameScene == gameScenes.mapMenu){
			//set retrieving friends text
			retrieveFriendsText.text = message+timerText;

			//wait 1 second
			yield return new WaitForSeconds(1);

			//check if facebook init completed, but not retrieved friends yet
			if(ScoreManager.instance.facebookFullInitComplete){

				//wait extra second
				yield return new WaitForSeconds(1);

				//check if final retrieving result set was not retrieved and that friends were not retrieved yet
				if(!ScoreManager.instance.facebookNewFriendsData && !ScoreManager.instance.facebookRetrievingFriends){
					
					//try to get facebook friends again
					ScoreManager.instance.FacebookGetFriends();

				} else if(ScoreManager.instance.facebookNewFriendsData){
					//it was retrieved so get friends from score manager
					GetFacebookFriends();

					//check if we got the friends
					if(friendsData.Count > 0){
						//create item list
						CreateList();
						break;
					} else {
						RetrieveFriendsError();
						break;
					}
				}
			}

			// Each pass waits at least one second, two once init is complete, so 60 passes give a
			// timeout of one to two minutes.
			if(timer<60){
				timer++;

				// The dots cycle ".", "..", "...", then back to ".".
				if(timerText.Length<3){
					timerText+=dot;
				} else {
					timerText = dot;
				}
			} else {
				//show error
				RetrieveFriendsError();
				break;
			}
		}

		// Reached after every break too, so a new retrieval can start later.
		retrievingFriends = false;
	}

	private void RetrieveFriendsError(){

		//check if still logged in
		if(Facebook.Unity.FB.IsLoggedIn && ScoreManager.instance.facebookFriendsPermission){

			//set error message
			retrieveFriendsText.text = "Could not retrieve  your friends,\n please try later.";
			GameManager.SetLayer(retrieveFriendsText.transform, 25);

		} else {

			ShowLogin();

		}

	}

	private void DeleteOldItems(){
	
		//do this for all prefab invite list items
		for(int i=inviteItemList.Count-1;i>-1;i--){
			//remove invite item button from button list
			GuiManager.instance.buttonList.Remove(inviteItemList[i].thisTransform);
			//destroy invite item
			PrefabManager.instance.Trash(inviteItemList[i].thisTransform);
		}

		//delete items
		PrefabManager.instance.EmptyTrash();
		inviteItemList.Clear();
	}

	/// <summary>
	/// yPos is the row offset and xPos the column; z is yPos*0.01 so lower rows get a small depth
	/// offset.
	/// </summary>
	private void CreateItem(int itemIndex, float yPos, float xPos){

		//transform prefab invite item
		ButtonController item = Instantiate(inviteItem, inviteItem.transform.position, Quaternion.identity);
		inviteItemList.Add(item);

		//check if you can set a container transform
		if(itemContainer!=null){
			//set parent transform for prefab button
			item.transform.parent = itemContainer;
		}

		//reset scale
		item.transform.localScale = new Vector3(1f,1f,1f);

		//set position
		item.transform.localPosition = new Vector3(xPos, yPos, yPos*0.01f);

		//set itemIndex for invite friends selection
		item.inviteIndex = itemIndex;

		//check if prefab invite item text mesh exists
		if(item.textMesh!=null){

			//set the name
			item.textMesh.text = friendsData[itemIndex]["name"].Trim();

			//check if name is to long
			if(item.textMeshRenderer.bounds.size.x > 3.1){
				//remove characters to make it smaller
				while(item.textMeshRenderer.bounds.size.x > 3.1){
					//remove one character
					item.textMesh.text = item.textMesh.text.Remove(item.textMesh.text.Length-1).Trim();
				}

				//add elipse
				item.textMesh.text+="...";
			}

			//set text color
			MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
			propBlock.SetColor("_Color", GuiManager.colorBrownDark);
			item.textMeshRenderer.SetPropertyBlock(propBlock);
		}
	}

	internal void ToggleWindow(bool fadeOut=true, bool fadeIn=true){

		//check if activate invitefriends
		if(!GuiManager.instance.inviteFriendsWindowOpen){

			//set open after login callback
			openWindowCallback = false;

			//check if not logged in or check if full facebook init is completed but no friend permissions
			if(!Facebook.Unity.FB.IsLoggedIn || (ScoreManager.instance.facebookFullInitComplete && !ScoreManager.instance.facebookFriendsPermission)) {

				//check if your first time logging in and reward for gifts are enabled or not
				if(DataManager.settings["facebook"] == 0 && DataManager.settings["facebookGift"] == 0){
					//pop up show follow us on facebook pop up
					GuiManager.instance.PopUpShow((int)popUpTypes.facebook);
				} else {

					//set show facebook reward pop up on successfull login
					ScoreManager.instance.showFacebookLoginWindow = true;

					//log in to facebook
					ScoreManager.instance.CallFBLogin();

				}

				//call invite window
				openWindowCallback = true;

			} else {

				//disable drag for map menu settings window
				GuiManager.instance.dragTransform = null;

				//saver current back button procedure
				GuiManager.instance.SaveBackButtonProcedure();

				//set back button to settings buttons
				GuiManager.instance.backButtonProcedure = delegate { instance.ToggleWindow(); };
				
				//toggle settings window open/close and fade front end camera
				GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window, fadeOut, fadeIn, PrefabManager.instance.aCamera));

				//set invite window open state
				GuiManager.instance.inviteFriendsWindowOpen = true;

				//reset parallax
				if(GuiManager.instance.sDragTransform!=null){
					GuiManager.instance.sDragTransform.localPosition = new Vector3(0,0,0);
				}

				//set drag
				SetDrag();

				//start dragging coroutine
				GuiManager.instance.StartCoroutine("DragA");

				//initiate friends list when it is not filled yet
				if(friendsData.Count == 0 || itemContainer.childCount == 0){
					InitateFriendsList();
				}

			}

			//toggle 2
		} else {
		
			//stop dragging coroutine
			GuiManager.instance.StopCoroutine("DragA");

			//disable drag for map menu settings window
			GuiManager.instance.dragTransform = null;

			//toggle settings window open/close and fade front end camera
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window, fadeOut, fadeIn));
			
			//set invite window open state
			GuiManager.instance.inviteFriendsWindowOpen = false;
			
		}

	}

	private void SetDrag(){

		//get bottom limit
		GuiManager.instance.aDragLimitY = GetDragLimit();
		
		//stop drag
		GuiManager.instance.drag = false;
		
		//reset drag offset
		GuiManager.instance.dragPos = new Vector3(0,0,0);
		
		//reset drag offset
		GuiManager.instance.dragOffset = GuiManager.instance.dragPos;
		
		//reset the item container y pos
		itemContainer.parent.localPosition = new Vector3(itemContainer.parent.localPosition.x, 0f, itemContainer.parent.localPosition.z);

		//set active drag transform
		GuiManager.instance.sDragTransform = itemContainer.parent;

	}

	private float GetDragLimit(){
		
		float limit = 0f;
		foreach(Transform child in itemContainer){
			if(child.localPosition.y<limit){
				limit = child.localPosition.y;
			}
		}
		
		// A list whose lowest item is above -6.92 fits without scrolling; otherwise the limit is
		// raised by 5.8, one view height. For a lowest y of -10 the limit is -4.2 times the
		// window's y scale.
		if(limit > -6.92f){
			limit = 0f;
		} else {
			limit += 5.8f;
		}
		
		// Scaled because dragging moves the parent in the window's scaled space.
		return limit * window.localScale.y;

	}
		

	internal void ToggleFriend(ButtonController inviteItem){

		//check if friend is selected
		if(selectedFriends.Contains(inviteItem.inviteIndex)){

			//selected remove friend from list
			selectedFriends.Remove(inviteItem.inviteIndex);

			//inactivate select graphic
			inviteItem.thisMesh5.gameObject.SetActive(false);

			//check if you can activate select all again
			selectAllButton.ActivateButton();

			//check how many friends are selected
			if(selectedFriends.Count<1){
				//deactivate invite button
				inviteButton.DeActivateButton();
			}

			//check if you can select more
		} else if(selectedFriends.Count<maxInviteAmount){

			//unselected add friend to list
			selectedFriends.Add(inviteItem.inviteIndex);

			//activate select graphic
			inviteItem.thisMesh5.gameObject.SetActive(true);

			//activate invite button
			inviteButton.ActivateButton();

		} else {

			//deactivate select all
			selectAllButton.DeActivateButton();
		}

		//update amount text
		UpdateTextAmount();
	}

	/// <summary>
	/// Adds unselected items in list order until fifty are selected; earlier picks are kept.
	/// </summary>
	internal void SelectAll(){

		//check if you can select more users
		if(selectedFriends.Count<maxInviteAmount){

			//loop through friends list
			for(int i=0;i<inviteItemList.Count;i++){

				//check if you can select any more users
				if(selectedFriends.Count<maxInviteAmount){

					//check if this user is not already selected
					if(!selectedFriends.Contains(inviteItemList[i].inviteIndex)){
						//add invite index of facebook friend to selected friends list
						selectedFriends.Add(inviteItemList[i].inviteIndex);

						//activate select graphic
						inviteItemList[i].thisMesh5.gameObject.SetActive(true);
					}

				} else {
					//deactivate select all
					selectAllButton.DeActivateButton();
					break;
				}
			}

			//check if you have selected friends
			if(selectedFriends.Count> 0){
				//activate invite button
				inviteButton.ActivateButton();
			}

			//update amount text
			UpdateTextAmount();
		}
	}

	private void UpdateTextAmount(){
		selectedFriendsAmountText.text = "Selected: " + selectedFriends.Count;
		// The shown reward is an estimate of 5 per selected friend; the real reward uses the
		// number of successful invites.
		rewardAmountText.text = "+" + (selectedFriends.Count * inviteValue);
	}

	internal void Invite(){

		//reset invite amounts/made request
		inviteResultAmount = 0;

		// Reset before the request so an earlier result cannot end this wait early.
		inviteFinished = false;

		//show reward window
		ToggleRewardWindow();

		//create list to send invites to
		List<string> inviteFriends = new List<string>();

		//generate list of users to invite
		foreach(int friendIndex in selectedFriends){

			//check if length is right and key exists for facebook friends
			if(friendsData.Count>friendIndex && friendsData[friendIndex].ContainsKey("id")){
				//add facebook id from friend to the list
				inviteFriends.Add(friendsData[friendIndex]["id"]);
			}

		}

		//call facebook invite friends
		ScoreManager.instance.FacebookInviteFriends(inviteFriends);

		//wait for response
		StartCoroutine("WaitForInviteResponse");
		
	}

	private IEnumerator WaitForInviteResponse(){

		//message
		string pleaseWait = "Contacting Facebook\nPlease wait";
		string dot = ".";
		string timerText = ".";
		int timer = 0;

		//wait while reward window is open
		while(rewardWindow.gameObject.layer!=1){
			//set wait text
			rewardWindowText.text = pleaseWait+timerText;

			//wait 1 second
			yield return new WaitForSeconds(1);

			//check if the invite response arrived
			if(inviteFinished){
				InviteResponseFinished();
				break;
			} else if(timer < 120){
				timer++;
				
				if(timerText.Length<3){
					timerText+=dot;
				} else {
					timerText = dot;
				}
			} else {
				//show error
				InviteResponseError("Could not contact Facebook,\nplease try later.");
				break;
			}
		}
	}

	private void InviteResponseFinished(){

		//if you successful invited one ore more users
		if(inviteResultAmount > 0){
			InviteSuccess();
		} else {
			//could not invite anybody
			InviteResponseError("Could not ask any more friends,\nplease try later.");
		}
		
	}

	private void InviteSuccess(){

		//hide buttons
		rewardWindowRetry.gameObject.SetActive(false);
		rewardWindowClose.gameObject.SetActive(false);

		//calculate reward amount
		rewardAmount = inviteResultAmount * inviteValue;

		//set plural s character
		string s = string.Empty;
		if(inviteResultAmount>1){
			s = "s";
		}

		//update text
		rewardWindowText.text = "Successfully invited " + inviteResultAmount + " friend" + s+"!";

		rewardWindowAmountText.text = "+" + rewardAmount;

		//show reward amount
		rewardWindowsRewardDisplay.gameObject.SetActive(true);

		//play 2d sound
		AudioManager.instance.PlayCollection(audioTypes.harp);

		//save frineds invited
		SaveN();

		//track action
		TrackManager.Track(trackEventNames.inviteFriends, inviteResultAmount);
	}

	private void InviteResponseError(string message){
	
		//set error text
		rewardWindowText.text = message;

		//show retry button
		rewardWindowRetry.gameObject.SetActive(true);

		//show close reward window button
		rewardWindowClose.gameObject.SetActive(true);

	}

	internal void ToggleRewardWindow(bool state=true){

		//stop possible wait for response
		StopCoroutine("WaitForInviteResponse");

		if(state){

			//check if fade screen is off
			if(PrefabManager.instance.fadeScreen.gameObject.layer == 1){
				//fade out/turn on fade screen if it was off
				GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen());
			}

			//activate pop up buttons/collider
			GuiManager.instance.buttonLayer = 29;
			
			//set pop up reward window layer
			GuiManager.instance.sLayer = 40;

			//deactivate retry/close buttons
			rewardWindowRetry.gameObject.SetActive(false);
			rewardWindowClose.gameObject.SetActive(false);

			//set pop up buttons/collider
			GameManager.SetLayer(rewardWindow, GuiManager.instance.buttonLayer);

			//saver current back button procedure
			GuiManager.instance.SaveBackButtonProcedure();

			//set back button to close reward window
			GuiManager.instance.backButtonProcedure = delegate { instance.ToggleRewardWindow(false); };

		} else {

			//deactivate pop up buttons/collider
			GameManager.SetLayer(rewardWindow, 1);

			//deactivate reward amount
			rewardWindowsRewardDisplay.gameObject.SetActive(false);

			//deactivate retry/close buttons
			rewardWindowRetry.gameObject.SetActive(false);
			rewardWindowClose.gameObject.SetActive(false);

			//revert to last back button procedure
			GuiManager.instance.SetOldBackButtonProcedure();
			
			//set back button to invite window
			GuiManager.instance.backButtonProcedure = delegate { instance.ToggleWindow(); };

			//reset layer for button state and sprite parallax
			GuiManager.instance.buttonLayer = 25;
			GuiManager.instance.sLayer = 28;
			
			//check if fade screen is on
			if(PrefabManager.instance.fadeScreen.gameObject.layer != 1){
				//turn off fade screen if it was on
				GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen());
			}

		}
	}

	/// <summary>
	/// The reward is applied and saved before the list is refreshed, so leaves are kept even if
	/// rebuilding the list fails.
	/// </summary>
	internal void AcceptReward(){

		//deactivate pop up
		ToggleRewardWindow(false);

		//update leave amount achieved
		DataManager.leafAmountAchieved += rewardAmount;
		//update leave amount
		DataManager.instance.UpdateLeafAmount();
		//save profile
		DataManager.instance.SaveData();

		//check which friends was invited
		List<Dictionary<string, string>> friendsToRemove = new List<Dictionary<string, string>>();
		// Friends are collected as dictionary references first and removed afterwards, because
		// removing by index here would shift the indices still to be read from selectedFriends.
		for(int i=0;i<selectedFriends.Count;i++){

			//check if the friend still exists in the data
			if(friendsData.Count>selectedFriends[i]) {
				//add friend to remove from data list
				friendsToRemove.Add(friendsData[selectedFriends[i]]);
			}
		}

		//remove invited facebook friends from data list
		for(int i=0;i<friendsToRemove.Count;i++){
			//check if data exists for this friend name
			if(friendsData.Contains(friendsToRemove[i])){
				friendsData.Remove(friendsToRemove[i]);
			}
		}

		//play 2d ding
		AudioManager.instance.PlayCollection(audioTypes.confirmDing);

		//refresh friends list
		InitateFriendsList();

		//track resource
		if(rewardAmount>0){
			TrackManager.Track(trackEventNames.resourceInviteFriends, rewardAmount);
		}

	}

	private void SaveN(){

		int result = -1;
		string inviteName = string.Empty;
		string lastInviteName = string.Empty;

		//do this for all selected facebook friends
		for(int i=0;i<selectedFriends.Count;i++){
			// Selected indices point into friendsData; one past its end is skipped instead of
			// throwing.
			if(friendsData.Count>selectedFriends[i]){

				//filter name
				inviteName = friendsData[selectedFriends[i]]["name"].Replace(" ", string.Empty);
				// Must match the 15-character cut in FilterFriendsData, or saved names would never
				// filter anyone out of later lists.
				if(inviteName.Length>15){
					inviteName = inviteName.Remove(15);
				}

				result = GameManager.FindStartsWith(DataManager.facebookN, inviteName);

				//check if user was already listed
				if(result >= 0){
					//remove old entry
					DataManager.facebookN.RemoveAt(result);
				}

				//filter name to make it unique for everyting only add fife in sequence
				lastInviteName = inviteName + GameManager.getTime().ToString();

				//add user name + time stamp to the invited facebook friends list
				if(!DataManager.facebookN.Contains(lastInviteName)){
					DataManager.facebookN.Add(lastInviteName);
				}
			}
		}
	}
}
