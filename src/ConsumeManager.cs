/*
 * Singleton that shows a window when a product is consumed. ConsumeProd sets the consume flag only
 * when SListener exists and forwards to it; ShowConsume reacts only while the flag is set,
 * clearing it so each request shows at most one window. It parses the sku into an id, activates
 * the matching icon and title text, and CloseConsume hides all icons and, while SListener.conList
 * still has entries, calls ConsumeProd again after half a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsumeManager : MonoBehaviour {

	internal static ConsumeManager instance;

	public Transform window;
	public TextMesh consumeText;
	public Transform effect;
	public Transform acorn1, acorn2, acorn3, acorn4, acorn5, acorn6;
	bool consume;
    public Transform survivalBag;

    Dictionary<int, Transform> icons;

	void Awake()
    {
        if (instance == null)
        {
            instance = this;
            SetIcons();
        }
        else
        {
            Destroy(gameObject);
        }
    }

	internal void ConsumeProd()
	{
		if (SListener.instance != null)
		{
			consume = true;
			SListener.instance.ConsumeProd();
		}
	}

    void SetIcons()
    {
        // Ids missing from this map still clear the flag and play the harp sound, but show no
        // window.
        icons = new Dictionary<int, Transform>() {
            {85, acorn1},
            {86, acorn2},
            {87, acorn3},
            {88, acorn4},
            {89, acorn5},
            {90, acorn6},
            {73, survivalBag}
        };
    }

	internal void ShowConsume (string sku)
	{
		if (!consume)
		{
			return;
		}
		consume = false;
		int id = -1;
		id = SManager.ParseType(sku);
		if (id >= 0 && icons.ContainsKey(id))
		{
			icons[id].gameObject.SetActive(true);
			consumeText.text = "You have recieved ";
			if (GameManager.IntArrayContains(SManager.sList, id))
			{
				int i = GameManager.IndexOfInt(SManager.sList, id);
				if (SManager.sData.Length > i)
				{
					consumeText.text += SManager.sData[GameManager.IndexOfInt(SManager.sList, id)]["title"];
				}
			}
			GuiManager.instance.ToggleConfirmWindow(window, true, 26);
			GuiManager.instance.popUpShowing = true;
		}
		AudioManager.instance.PlayCollection(audioTypes.harp);
	}

	internal void CloseConsume ()
	{
		GuiManager.instance.ToggleConfirmWindow(window, false);
        foreach(Transform icon in icons.Values) {
            icon.gameObject.SetActive(false);
        }
		if (SListener.instance != null && SListener.instance.conList.Count > 0)
		{
			Invoke("ConsumeProd", 0.5f);
		}
		else
		{
			GuiManager.instance.popUpShowing = false;
		}
	}
}
