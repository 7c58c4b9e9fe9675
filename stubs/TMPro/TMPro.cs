// Stand-in for the TextMesh Pro text components (TMPro): graphics that keep their text; nothing is
// laid out or drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
