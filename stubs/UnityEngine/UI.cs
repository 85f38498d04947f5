// Stand-in for the Unity engine (not Unity itself): the UI components the game sets; nothing is
// drawn, the player prints them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A call set up in the scene: copies of the scene point it at the copied target.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public class UnityEvent
    {
        List<PersistentCall> calls = new List<PersistentCall>();
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            calls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }
        public void Invoke()
        {
            foreach (var c in calls.ToArray()) if (c.target) Engine.Call(c.target, c.methodName, new[] { c.argument });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
