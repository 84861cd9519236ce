/*
 * Stand-in for TextMeshPro (not the real package): text components that only hold their text and
 * colour, for the host to print.
 */
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
