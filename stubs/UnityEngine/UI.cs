// Stand-in for the Unity engine's UI: texts, images, buttons, input fields, scroll rects and a
// vertical layout group that stacks its active children from the top. Not Unity's code.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public static readonly Color defaultColor = new Color(0.2f, 0.2f, 0.2f, 1);
        public string text = "";
        public Color color = defaultColor;
        public int fontSize = 14;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = fontSize };
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class InputField : MonoBehaviour
    {
        string value = "";
        int caret;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        // Setting the text fires onValueChanged when it changes, as in Unity.
        public string text
        {
            get => value;
            set
            {
                if (this.value == (value ?? "")) return;
                SetTextWithoutNotify(value);
                onValueChanged.Invoke(this.value);
            }
        }

        public void SetTextWithoutNotify(string input)
        {
            value = input ?? "";
            caret = System.Math.Min(caret, value.Length);
        }

        public int caretPosition
        {
            get => caret;
            set => caret = System.Math.Clamp(value, 0, this.value.Length);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool vertical = true;
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
        public float spacing;

        internal override void OnEnabled() => Rebuild();

        // Puts each active child below the one before and sizes this rect to them all.
        internal void Rebuild()
        {
            var rect = (RectTransform)transform;
            float height = 0;
            foreach (RectTransform child in rect)
            {
                if (!child.gameObject.activeSelf) continue;
                if (height > 0) height += spacing;
                child.localPosition = new Vector3(0, -height - child.sizeDelta.y / 2, 0);
                height += child.sizeDelta.y;
            }
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) =>
            layoutRoot.GetComponent<VerticalLayoutGroup>()?.Rebuild();
    }
}
