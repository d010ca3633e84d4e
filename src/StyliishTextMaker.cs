/*
 * Editor helper that wraps MainText in rich-text tags. Ticking MakeIT runs one build, stores the
 * string in Result and unticks itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StyliishTextMaker : MonoBehaviour
{
    [SerializeField] private string MainText;
    [SerializeField] private bool Bold;
    [SerializeField] private bool Italic;
    [SerializeField][Range(1, 100)] private int Size;
    [SerializeField] private Color TextColor;

    [Header("Button")]
    [SerializeField] private bool MakeIT;
    [Header("Result:")]
    [TextArea(2, 4)][SerializeField] private string Result;

    void Update()
    {
        if (MakeIT)
        {
            string newText = MainText;
            MakeIT = false;

            if (Bold)
            { newText = "<b>" + newText + "</b>"; }
            if (Italic)
            { newText = "<i>" + newText + "</i>"; }
            // Nesting goes bold, then italic, then size, with colour outermost. Example: "Hi",
            // bold, size 20, white gives <color=#FFFFFF><size=20><b>Hi</b></size></color>. A size
            // of 1 adds no tag.
            if (Size > 1)
            { newText = "<size=" + Size + ">" + newText + "</size>"; }

            newText = "<color=#" + ColorUtility.ToHtmlStringRGB(TextColor) + ">" + newText + "</color>";

            Result = newText;
        }
    }
}
