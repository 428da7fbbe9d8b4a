/*
 * Opening a panel puts a new object on the canvas layer chosen by its Group, instantiates the
 * prefab at its PrefabPath inside it and passes that view to Load; closing calls Close and
 * destroys it. The canvas carries its own EventSystem and a Ticker that ticks every open panel
 * each frame. When the canvas has been destroyed, the next lookup rebuilds it and forgets the old
 * panel list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    /// <summary>
    /// Opens, finds, ticks and closes panels; builds its canvas (one layer per SceneGroup) when first used.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        GameObject canvas;
        List<UIScene> scenes = new List<UIScene>();

        /// <summary>
        /// Panel units assume a 750-wide screen: on a 1500-pixel-wide screen one pixel is 0.5
        /// units.
        /// </summary>
        public float ratioWithScreen { get { return 750f / Screen.width; } }
        /// <summary>
        /// The width is always 750 units and the height keeps the screen's aspect.
        /// </summary>
        public Vector2 fullScreenSize { get { return new Vector2(Screen.width, Screen.height) * ratioWithScreen; } }

        public T FindOrOpenScene<T>() where T : UIScene
        {
            return FindOrOpenScene<T>(true, false);
        }

        public T FindOrOpenScene<T>(bool show, bool closeOthers) where T : UIScene
        {
            // FindScene builds the canvas if needed, before it is used below.
            T scene = FindScene<T>();
            if (closeOthers)
            {
                // A copy is iterated because CloseScene removes from the list.
                foreach (UIScene other in scenes.ToArray())
                {
                    if (other != scene)
                    {
                        CloseScene(other);
                    }
                }
            }
            if (scene == null)
            {
                scene = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
                // The Group value picks the layer by child index, so it must be 0 to 4.
                Stretch(scene.transform, canvas.transform.GetChild((int)scene.Group));
                scenes.Add(scene);
                GameObject view = Object.Instantiate(Resources.Load(scene.PrefabPath) as GameObject);
                view.transform.SetParent(scene.transform, false);
                scene.Load(view.transform as RectTransform);
            }
            // This also runs for a found panel, so passing show as false hides one that is open.
            scene.gameObject.SetActive(show);
            return scene;
        }

        public T FindScene<T>() where T : UIScene
        {
            CheckCanvas();
            return scenes.Find(scene => scene is T) as T;
        }

        public void CloseScene(UIScene scene)
        {
            if (scenes.Remove(scene))
            {
                scene.Close();
                Object.Destroy(scene.gameObject);
            }
        }

        /// <summary>
        /// The UI objects under a screen point, topmost first.
        /// </summary>
        public List<RaycastResult> GetOverUITargets(Vector2 screenPosition)
        {
            CheckCanvas();
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = screenPosition }, results);
            return results;
        }

        void Tick(float delta)
        {
            foreach (UIScene scene in scenes.ToArray())
            {
                // Skips a panel that an earlier panel's Tick closed in this frame.
                if (scenes.Contains(scene))
                {
                    scene.Tick(delta);
                }
            }
        }

        /// <summary>
        /// Builds the canvas (world positions are screen pixels) again if it is missing or was destroyed.
        /// </summary>
        void CheckCanvas()
        {
            if (canvas != null)
            {
                return;
            }
            scenes.Clear();
            canvas = new GameObject("Canvas", typeof(RectTransform));
            RectTransform rect = canvas.transform as RectTransform;
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            // On a 1500-pixel screen the ratio is 0.5, so a scale of 2 times a size of 750 by half
            // the height covers exactly the screen.
            rect.localScale = Vector3.one / ratioWithScreen;
            rect.sizeDelta = fullScreenSize;
            canvas.AddComponent<EventSystem>();
            canvas.AddComponent<Ticker>();
            Object.DontDestroyOnLoad(canvas);
            // Makes one layer per SceneGroup value 0 to 4, each named after it.
            for (int i = 0; i < 5; i++)
            {
                Stretch(new GameObject(((SceneGroup)i).ToString(), typeof(RectTransform)).transform, rect);
            }
        }

        static void Stretch(Transform transform, Transform parent)
        {
            RectTransform rect = transform as RectTransform;
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // Anchors at 0 and 1 with a zero sizeDelta make the rect fill its parent.
            rect.sizeDelta = Vector2.zero;
        }

        class Ticker : MonoBehaviour
        {
            void Update()
            {
                Instance.Tick(Time.deltaTime);
            }
        }
    }
}
