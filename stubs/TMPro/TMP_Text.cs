// Stand-in for TextMesh Pro's UI text (TMPro TMP_Text, TextMeshProUGUI): holds its text and colour.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
