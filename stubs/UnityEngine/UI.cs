// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems); the engine is not available here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        Sprite overrideSpriteValue;

        public Sprite sprite { get; set; }

        // Reads back the base sprite while no override is set, as in Unity.
        public Sprite overrideSprite
        {
            get { return overrideSpriteValue != null ? overrideSpriteValue : sprite; }
            set { overrideSpriteValue = value; }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        float sliderValue;

        public float value
        {
            get { return sliderValue; }
            // Clamps to a fixed 0 to 1 range and raises no event; Unity's Slider clamps to its
            // minValue and maxValue, which default to 0 and 1, and raises onValueChanged on a
            // change.
            set { sliderValue = Math.Clamp(value, 0f, 1f); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public EventSystem()
        {
            current = this;
        }

        // The last EventSystem created.
        public static EventSystem current { get; private set; }

        // Active graphics whose screen rectangle holds the point, topmost (drawn last) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Tests each Graphic under the host roots against its own scaled rectangle; Unity's
            // RaycastAll instead collects hits from its raycaster modules and sorts them.
            raycastResults.Clear();
            Vector2 point = eventData.position;
            foreach (GameObject root in Host.Roots)
            {
                foreach (UI.Graphic graphic in root.GetComponentsInChildren<UI.Graphic>())
                {
                    RectTransform transform = graphic.rectTransform;
                    if (transform is null || !graphic.raycastTarget || !graphic.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    Vector3 position = transform.position, scale = transform.lossyScale;
                    Rect rect = transform.rect;
                    float left = position.x + rect.x * scale.x, bottom = position.y + rect.y * scale.y;
                    if (point.x >= left && point.x <= left + rect.width * scale.x && point.y >= bottom && point.y <= bottom + rect.height * scale.y)
                    {
                        raycastResults.Insert(0, new RaycastResult { gameObject = graphic.gameObject });
                    }
                }
            }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
