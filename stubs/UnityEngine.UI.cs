// Stand-in for Unity's UI module (UnityEngine.UI): the controls the game's scripts touch, holding
// what they are set to; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
    }

    public class Slider : MonoBehaviour
    {
        float max = 1f;
        float current;

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        // Kept within 0 and maxValue.
        public float value
        {
            get { return current; }
            set { current = Math.Clamp(value, 0f, max); }
        }
    }

    public class InputField : MonoBehaviour
    {
        string current = string.Empty;

        public int characterLimit;
        public bool interactable = true;

        // Cut to characterLimit when set; 0 is no limit.
        public string text
        {
            get { return current; }
            set { current = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value; }
        }
    }
}
