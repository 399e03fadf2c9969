/*
 * Sets the FSM's current level to the image id fixed at construction.
 */
using UnityEngine;


public class ImageSelectionAction : ForgeAction {
	
	int thisImage;
	
	public ImageSelectionAction(int imageId) {
		thisImage = imageId;
	}
	
	public override void PerformAction () {

		SelraVanFSM.appFSM.currentLevel = thisImage;
	}
}
