namespace AppFSM
{
    /// <summary>
    /// State for GUI scenes.
    /// </summary>
    public class GuiSceneState : State
    {
        /// <summary>
        /// Reference to the state's scene.
        /// </summary>
        protected GuiSceneWrapper sceneWrapper;

        /// <summary>
        /// Create a new GUI scene state.
        /// </summary>
        /// <param name='stateName'>
        /// State name
        /// </param>
        /// <param name='wrapper'>
        /// Wrapper to the scene
        /// </param>
        public GuiSceneState(string stateName, GuiSceneWrapper wrapper = null): base(stateName)
        {
            // The wrapper defaults to null, yet every hook below calls it without a check, so a
            // state built without one throws on its first entry.
            sceneWrapper = wrapper;
        }

        /// <summary>
        /// On entry hook: sets the isReady flag to false and forwards the onEntry call to its wrapper.
        /// </summary>
        public override void OnEntry()
        {
            base.OnEntry();
            // isReady stays false between entry and OnInit, which sets it back to true.
            isReady = false;
            sceneWrapper.OnEntry();
        }
        
        /// <summary>
        /// On exit hook: forwards the call to its wrapper.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            sceneWrapper.OnExit();
        }
        
        /// <summary>
        /// On input consuming: it forwards the call to its wrapper, returns true.
        /// </summary>
        public override bool OnConsumeInput(InputEvent e)
        {
            // Always reports the input as consumed, whatever the wrapper does with it.
            sceneWrapper.OnConsumeInput(e);
            return true;
        }
        
        /// <summary>
        /// On init: sets isReady to true, forwards the call to its wrapper.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();
            // Set before the wrapper's init runs, so the wrapper already sees the state as ready.
            isReady = true;
            sceneWrapper.OnInit();
        }
    }
}
