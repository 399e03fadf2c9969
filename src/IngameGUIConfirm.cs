using System.Collections.Generic;
using UnityEngine;
using AppFSM;


/**
 * Custom SceneWrapper that has a "KeepForTheNextSceneLoad" feature that
 * allows to load a scene and keep it (destroy it only when the next scene is loaded.
 * 
 * This is necessary for in-game in-game-category modal dialogs, to preserve the scene that was behind.
 * */
public class IngameMenuSceneWrapper : GuiSceneWrapper
{
	bool keepUntilNextSceneLoaded;
	
	public IngameMenuSceneWrapper(string sn, InitCallback c, bool keep = false) 
		: base(sn,c,LoadMode.ADD) 
	{
		keepUntilNextSceneLoaded = keep;
	}

	public static List<GameObject> destroyList = new List<GameObject>();
	
	public void KeepUntilNextSceneLoaded(bool keep)
	{
		keepUntilNextSceneLoaded = keep;
	}
	
	/// <summary>
	/// When keep is set, the scene root is detached and queued, so base.OnExit leaves it alive
	/// until the next in-game GUI scene loads.
	/// </summary>
	public override void OnExit() 
	{ 
		if (keepUntilNextSceneLoaded)
		{
			destroyList.Add(GetSceneRoot());
			SetSceneRoot(null);
		}
		
		base.OnExit ();
	}
	
	/** called when scene has been successfully loaded */
	public override void OnInit() 
	{ 
		base.OnInit();
		
		// Destroy previous in-game gui scenes if requested
		foreach (GameObject go in destroyList)
		{
			// Queued roots are destroyed only after the new scene has loaded, so the screen never
			// shows a blank frame between dialogs.
			GameObject.Destroy(go);
		}
		
		destroyList.Clear();
	}
}


public class IngameGUIConfirm : GuiSceneState
{
	string message;
	
	protected StateGroup confirmGroup;
	protected Transition confirmTransition;
	protected Transition cancelTransition;
	protected bool keepOnYes;
	protected bool keepOnNo;
	protected bool mainGUIKeep;
	
	/// <summary>
	/// keepOnYes and keepOnNo decide whether this dialog's scene stays until the next load.
	/// mainGUIKeep does the same for the main in-game GUI, but only on Yes.
	/// </summary>
	public IngameGUIConfirm(string name, string msg, StateGroup confirmGrp, Transition confirmTr, Transition cancelTr, bool keepOnYes, bool keepOnNo, bool mainGUIKeep = true)
		: base(name,null)
	{		 
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiConfirm", OnInit, false);
		
    	message = msg;
		confirmGroup = confirmGrp;
		confirmTransition = confirmTr;
		cancelTransition = cancelTr;
		this.keepOnYes = keepOnYes;
		this.keepOnNo = keepOnNo;
		this.mainGUIKeep = mainGUIKeep;
	}

	public void SetConfirmGroup(StateGroup confirmGrp)
	{
		confirmGroup = confirmGrp;
	}

	public void OnNoPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnNo);
    	parent.AddTransition(cancelTransition);
	}
	
	public void OnYesPressed()
	{
		GameFSM.ingameGuiState.KeepUntilNextSceneLoaded(mainGUIKeep);
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keepOnYes);
		// The confirm transition is queued on confirmGroup, which can be a different group from
		// this state's parent. This is what lets Yes move to a different FSM.
		confirmGroup.AddTransition(confirmTransition);
	}
	
   	public override void OnInit()
   	{
 	   	base.OnInit();
		
 	   	 // Try to find the confirm root
		sceneWrapper.SetSceneRoot(GameObject.Find("InGameGuiConfirmRoot"));
		
		// Throws if the loaded scene has no YesButton or NoButton object.
		ForgeTwoStateButton yesb = GameObject.Find ("YesButton").GetComponent<ForgeTwoStateButton>();
		yesb.releasedAction = new ForgeDelegateAction(OnYesPressed);
		sceneWrapper.AddGuiElement(yesb);
		
		ForgeTwoStateButton nob = GameObject.Find ("NoButton").GetComponent<ForgeTwoStateButton>();
		nob.releasedAction = new ForgeDelegateAction(OnNoPressed);
		sceneWrapper.AddGuiElement(nob);
	}
}
