/*
 * A confirmation dialog that, on either answer, first sets MenuFSM.entryPoint to the entry point
 * given at construction. It then acts like IngameGUIConfirm: it sets the keep flags and posts the
 * cancel transition on its parent, or the confirm transition on the confirm group.
 */
using UnityEngine;
using AppFSM;


/** Special version of ConfirmState that target to a specific menu-entry-point */
public class IngameGUIConfirmToMainMenuTarget : IngameGUIConfirm
{
	MenuEntryPoint targetEntryPoint;

	public IngameGUIConfirmToMainMenuTarget(string name, string msg, StateGroup confirmGrp, Transition confirmTr, Transition cancelTr, MenuEntryPoint entryPoint, bool keepOnYes, bool keepOnNo, bool mainGUIKeep = true)
		: base(name, msg, confirmGrp, confirmTr, cancelTr, keepOnYes, keepOnNo, mainGUIKeep)
	{
		targetEntryPoint = entryPoint;
	}

	public new void OnNoPressed()
	{
		MenuFSM.entryPoint = targetEntryPoint;
		
    	((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnNo);
    	parent.AddTransition(cancelTransition);
	}
	
	public new void OnYesPressed()
	{
		MenuFSM.entryPoint = targetEntryPoint;
		
		GameFSM.ingameGuiState.KeepUntilNextSceneLoaded(mainGUIKeep);
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnYes);
		confirmGroup.AddTransition(confirmTransition);
		
		Debug.Log(confirmGroup.GetName());
	}
	
   	public override void OnInit()
   	{
 	   	base.OnInit();
		
 	   	// Try to find a the confirm root
		sceneWrapper.SetSceneRoot(GameObject.Find("InGameGuiConfirmRoot"));
		
		// Load yes button
		ForgeTwoStateButton yesb = GameObject.Find ("YesButton").GetComponent<ForgeTwoStateButton>();
		// base.OnInit binds the base handlers. These methods hide them rather than override them,
		// so the buttons are bound again here to make the versions that set the entry point run.
		yesb.releasedAction = new ForgeDelegateAction(OnYesPressed);
		sceneWrapper.AddGuiElement(yesb);
		
		// Load no button
		ForgeTwoStateButton nob = GameObject.Find ("NoButton").GetComponent<ForgeTwoStateButton>();
		nob.releasedAction = new ForgeDelegateAction(OnNoPressed);
		sceneWrapper.AddGuiElement(nob);
	}
}
