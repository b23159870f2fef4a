// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): texts, images, buttons
// and dropdowns that hold their state; the start clicks, types and chooses through them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(0, 0, 0, 1);
    }

    public class Image : Behaviour
    {
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>Its caption Text shows the text of the chosen option.</summary>
    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        int chosen;
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();

        public int value
        {
            get { return chosen; }
            set
            {
                chosen = value;
                if (captionText != null) captionText.text = chosen < options.Count ? options[chosen].text : "";
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string text in texts) options.Add(new OptionData { text = text });
            value = chosen;
        }
    }
}
