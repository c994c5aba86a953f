/*
 * Keeps a single GuiCover that survives scene loads and lets other code move up to four cover
 * transforms in local space, changing only x for the left and right covers and only y for the top
 * and bottom ones.
 */
using UnityEngine;

public class GuiCover : MonoBehaviour
{
	static internal GuiCover instance = null;
	public Transform leftCover;
	public Transform rightCover;
	public Transform topCover;
	public Transform bottomCover;

	void Awake(){
		// The first GuiCover to wake becomes the shared instance, and any later copy destroys its
		// own object.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(transform.gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	internal void SetCoverPos(float leftPos,float rightPos,float topPos,float bottomPos){
		// A cover left unassigned is skipped, so callers may pass positions for covers that do not
		// exist.
		if(leftCover!=null){
			leftCover.localPosition=new Vector3(leftPos,leftCover.localPosition.y,leftCover.localPosition.z);
		}
		if(rightCover!=null){
			rightCover.localPosition   =new Vector3(rightPos,  rightCover.localPosition.y,    rightCover.localPosition.z);
		}
		if (topCover != null) {
			topCover.localPosition   =new Vector3(topCover.localPosition.x,topPos,topCover.localPosition.z);
		}
		if (bottomCover != null) {
			bottomCover.localPosition=new Vector3(bottomCover.localPosition.x,bottomPos,bottomCover.localPosition.z);
		}
	}
}
