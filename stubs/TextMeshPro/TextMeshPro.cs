// Stand-in for TextMesh Pro (TMPro): TextMeshPro keeps the text the code sets; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        public string text { get { return m_text; } set { m_text = value; } }
    }
}
