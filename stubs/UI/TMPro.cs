// Stand-in for TextMesh Pro (TMPro): text components that keep their text and colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
