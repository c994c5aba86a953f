/*
 * Runs a shop window for one currency, acorns or leaves, chosen by objectType. On Awake it
 * registers itself with GuiManager and tints its title and button text through material property
 * blocks. ToggleWindow switches between opening and closing. Opening shows the window, saves
 * GuiManager's input layers and raises them, hides the camera of any window underneath, and makes
 * itself the back-button handler. Closing puts these back from the saved fields. FreeReward grants
 * currency after an ad and sets viewedAd, which CheckFreeButtons reads on later openings.
 */
using UnityEngine;

public class ShopController : MonoBehaviour
{

    public Transform window;
    public TextMesh title;
    public TextMesh acornAmount;
    public TextMesh leafAmount;
    internal bool windowOpen;

    public objectTypes objectType;
    public ButtonController[] shopButtons;

    //ad stuff
    public ButtonController freeButton;
    /// <summary>
    /// Set only by FreeReward and never cleared here, so after one reward the free button stays off
    /// on every later opening of this component.
    /// </summary>
    bool viewedAd;

    /// <summary>
    /// These defaults stand until the first opening saves GuiManager's current layers; closing
    /// writes the saved values back.
    /// </summary>
    private int oldDragLayer = 27;
    private int oldButtonLayer = 25;
    private int oldSLayer = 28;

    public void Awake()
    {
        OwnAwake();
    }

    void OwnAwake()
    {
        PrepareWindow();
    }
    void PrepareWindow()
    {

        if (title != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetColor("_Color", GuiManager.colorBrownDark);
            title.GetComponent<Renderer>().SetPropertyBlock(block);
        }


        if (objectType == objectTypes.acorn)
        {
            GuiManager.instance.shopAcornWindow = this;

            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetColor("_Color", GuiManager.colorWhite);
            foreach (ButtonController button in shopButtons)
            {
                if (button.textMesh3Renderer != null)
                {
                    button.textMesh3Renderer.SetPropertyBlock(block);
                }
            }
        }
        else if (objectType == objectTypes.leaf)
        {
            GuiManager.instance.shopLeafWindow = this;
        }
    }

    internal void ToggleWindow()
    {
        if (!windowOpen)
        {
            CheckFreeButtons();
            AudioManager.instance.PlayCollection(audioTypes.menuOpen);

            if (objectType == objectTypes.acorn)
            {
                // The longest formatted price picks the price text size, starting from a
                // 7-character baseline. For example, a longest length of 10 passes the
                // greater-than-9 test and gives 0.1, a length of 12 gives 0.08, and 8 or fewer
                // keeps 0.12.
                int largestLength = 7;
                float formattedPriceMultiplier = 0.12f;

                foreach (var item in SManager.hardCurrFormatedPrice)
                {
                    if (item.Value.Length > largestLength) {
                        largestLength = item.Value.Length;
                    }
                }

                if (largestLength > 11)
                {
                    formattedPriceMultiplier = 0.08f;
                }
                else if(largestLength > 10)
                {
                    formattedPriceMultiplier = 0.09f;
                }
                else if (largestLength > 9)
                {
                    formattedPriceMultiplier = 0.1f;
                }
                else if (largestLength > 8)
                {
                    formattedPriceMultiplier = 0.105f;
                }

                MaterialPropertyBlock block = new MaterialPropertyBlock();
                block.SetColor("_Color", GuiManager.colorWhite);
                foreach (ButtonController button in shopButtons)
                {
                    if (button.textMesh3Renderer != null)
                    {
                        button.textMesh3Renderer.SetPropertyBlock(block);
                    }
                    if (button.sp != null)
                    {
                        button.sp.characterSize = formattedPriceMultiplier;
                    }
                    // Each button refreshes its shown price after its character size is set.
                    button.UpdateHardPrice();
                }
            }

            windowOpen = true;
            if (acornAmount != null)
            {
                acornAmount.text = "" + DataManager.acornAmount;
            }
            if (leafAmount != null)
            {
                leafAmount.text = "" + DataManager.leafAmount;
            }
            // A layer of 0 or below is not saved; 25 is stored instead, so closing never restores
            // a non-positive button layer.
            if (GuiManager.instance.buttonLayer > 0)
            {
                oldButtonLayer = GuiManager.instance.buttonLayer;
            }
            else
            {
                oldButtonLayer = 25;
            }
            oldSLayer = GuiManager.instance.sLayer;
            oldDragLayer = GuiManager.instance.dragLayer;
            // While the shop is open, the drag and s layers go to 40 and the button layer to 26.
            // Closing restores them from the fields saved just above.
            GuiManager.instance.dragLayer = 40;
            GuiManager.instance.buttonLayer = 26;
            GuiManager.instance.sLayer = 40;

            // The window is shown by moving it to the origin while keeping its z; closing hides it
            // by moving it to y 500.
            window.transform.position = new Vector3(0, 0, window.transform.position.z);
            if (GuiManager.instance.sWindowOpen)
            {
                PrefabManager.instance.sCamera.gameObject.SetActive(false);
            }
            if (GuiManager.instance.aWindowOpen || GuiManager.instance.dailyWindowOpen)
            {
                PrefabManager.instance.aCamera.gameObject.SetActive(false);
            }
            if (GuiManager.instance.galleryWindowOpen)
            {
                GalleryManager.instance.galleryCamera.gameObject.SetActive(false);

            }
            GuiManager.instance.SaveBackButtonProcedure();
            // The previous back procedure is saved first and restored on close. Pressing back now
            // calls ToggleWindow, which closes the shop because windowOpen is true.
            GuiManager.instance.backButtonProcedure = new Procedure(ToggleWindow);
        }
        else
        {
            window.transform.position = new Vector3(0, 500, window.transform.position.z);

            GuiManager.instance.buttonLayer = oldButtonLayer;

           
            // Closing brings back only one camera, by priority: a/daily first, then s, then
            // gallery. Opening can disable several of them.
            if (GuiManager.instance.aWindowOpen || GuiManager.instance.dailyWindowOpen)
            {
                PrefabManager.instance.aCamera.gameObject.SetActive(true);
            }
            else if (GuiManager.instance.sWindowOpen)
            {
                PrefabManager.instance.sCamera.gameObject.SetActive(true);

            }
            else if (GuiManager.instance.galleryWindowOpen)
            {
                GalleryManager.instance.galleryCamera.gameObject.SetActive(true);
            }
            GuiManager.instance.dragLayer = oldDragLayer;
            GuiManager.instance.sLayer = oldSLayer;
            GuiManager.instance.SetOldBackButtonProcedure();
            windowOpen = false;
        }
    }


    void CheckFreeButtons()
    {
        // The free button is active only when no ad reward was taken here, mapTutorial is 0 and
        // the ads manager reports a reward ready.
        if (!viewedAd && DataManager.mapTutorial == 0 && AdsManager.instance.IsAdsRewardReady())
        {
            freeButton.ActivateButton();
        }
        else
        {
            freeButton.DeActivateButton();
        }
    }

    internal void FreeReward()
    {
        viewedAd = true;
        freeButton.DeActivateButton();
        if (objectType == objectTypes.acorn)
        {
            // The acorn shop grants 5 and the leaf shop grants 10, and SaveData then persists the
            // new totals.
            DataManager.acornAchieved += 5;
            DataManager.instance.UpdateAcornAmount(true);
        }
        else if (objectType == objectTypes.leaf)
        {
            DataManager.leafAmountAchieved += 10;
            DataManager.instance.UpdateLeafAmount();
        }
        DataManager.instance.SaveData();
        AudioManager.instance.PlayCollection(audioTypes.confirmDing);
    }
}
