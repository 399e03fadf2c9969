using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AppFSM
{
    // Wraps the scene for GUI elements. Its entry method will load a scene
    // and set callback to handle the elements upon loading. Its exit method
    // will unload everything. An input event is handled through state stack.
    // When a scene is bound to a state: state entry = scene load, and vice versa.
    public class GuiSceneWrapper
    {
        public enum LoadMode
        {
            REPLACE,
            ADD,
        };

        public delegate void InitCallback();

        private string sceneName;
        private LoadMode loadMode;
        private InitCallback initCallback;
        private GameObject sceneRoot;

        protected ForgeGuiElement activeGuiElement; // the GUI element in the scene that was the last to consume the input
        private List<ForgeGuiElement> guiElements;

        public GuiSceneWrapper(string sn, InitCallback c, LoadMode m)
        {
            sceneName = sn;
            initCallback = c;
            loadMode = m;
            sceneRoot = null;
            activeGuiElement = null;
            guiElements = new List<ForgeGuiElement>();
        }

        public LoadMode GetLoadMode()
        {
            return loadMode;
        }

        // This scene root can be used to examine the scene hierarchy and find
        // any contained GUI elements, etc.
        public void SetSceneRoot(GameObject root)
        {
            sceneRoot = root;
        }

        public GameObject GetSceneRoot()
        {
            return sceneRoot;
        }

        public void AddGuiElement(ForgeGuiElement e)
        {
            guiElements.Add(e);
        }

        public bool RemoveGuiElement(ForgeGuiElement e)
        {
            if (activeGuiElement == e)
            {
                activeGuiElement = null;
            }
            return guiElements.Remove(e);
        }

        /// <summary>
        /// Starts an async scene load and runs the init callback once it has finished. The load is
        /// driven as a coroutine on the app FSM object.
        /// </summary>
        public virtual void OnEntry()
        {
            AsyncOperation loadOp = null;
			Debug.Log(loadMode);
            switch (loadMode)
            {
                case LoadMode.REPLACE:
                    loadOp = Application.LoadLevelAsync(sceneName);
                    break;
                case LoadMode.ADD:
                    loadOp = Application.LoadLevelAdditiveAsync(sceneName);
                    break;
                default:
                    Utils.LogError("Unknown load mode: {0}", loadMode);
                    break;
            }
            if (loadOp != null)
            {
                AppFSMBase.appFSM.StartCoroutine(WaitSceneLoading(loadOp));
            }
        }

        /// <summary>
        /// Only the scene root set through SetSceneRoot is destroyed. Dropping the element list and
        /// the active element first keeps input from reaching destroyed elements.
        /// </summary>
        public virtual void OnExit()
        {
            activeGuiElement = null;
            guiElements.Clear();
            if (sceneRoot != null)
            {
                Object.Destroy(sceneRoot);
                sceneRoot = null;
            }
        }

        public virtual void OnInit()
        {

        }

        public virtual bool OnConsumeInput(InputEvent e)
        {
            // The element that consumed the last event gets the first offer. Once it declines, it
            // loses focus and all elements are tried in insertion order.
            if (activeGuiElement != null)
            {
                if (activeGuiElement.OnConsumeInput(e))
                {
                    return true;
                }
                else
                {
                    activeGuiElement = null;
                }
            }
            foreach (ForgeGuiElement element in guiElements)
            {
                if (element.OnConsumeInput(e))
                {
                    activeGuiElement = element;
                    return true;
                }
            }
            return false;
        }

        private IEnumerator WaitSceneLoading(AsyncOperation loadOp)
        {
            // Yielding an AsyncOperation resumes the coroutine after the scene load completes.
            yield return loadOp;
            initCallback();
        }
    }
}
