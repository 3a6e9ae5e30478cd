// Stand-in for TextMeshPro's text component: only the text it shows.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
