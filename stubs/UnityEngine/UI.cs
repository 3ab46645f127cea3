// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): graphics keep their state
// and draw nothing; a Button runs its listeners when clicked, and only while it is enabled and active.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; }
    public class RawImage : Graphic { public Rect uvRect = new Rect(0, 0, 1, 1); }
    public class Canvas : Behaviour { public int sortingOrder; }

    public class Button : Behaviour
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A player's click: it reaches onClick only through an enabled button on an active object.</summary>
        public bool Click()
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }
}
