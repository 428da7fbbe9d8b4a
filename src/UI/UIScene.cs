using UnityEngine;

namespace UI
{
    /// <summary>
    /// UI layers, drawn in this order (later on top).
    /// </summary>
    public enum SceneGroup
    {
        MAIN,
        FIRST,
        SECOND,
        POP,
        FLOAT,
    }

    /// <summary>
    /// A panel: a holder object under its group layer with the view loaded from PrefabPath beneath it.
    /// </summary>
    public abstract class UIScene : MonoBehaviour
    {
        public abstract string PrefabPath { get; }
        public abstract SceneGroup Group { get; }
        public RectTransform rootTransform { get; private set; }
        public bool HasLoaded { get; private set; }

        internal void Load(RectTransform root)
        {
            rootTransform = root;
            HasLoaded = true;
            OnUIResLoaded();
        }

        internal void Close()
        {
            OnClose();
        }

        protected virtual void OnUIResLoaded()
        {
        }

        protected virtual void OnClose()
        {
        }

        public virtual void Tick(float delta)
        {
        }
    }
}
