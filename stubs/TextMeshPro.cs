// Stand-in for the TextMeshPro package (TMPro), which no registry serves: a UI text that holds its
// string. Nothing is drawn; host/ prints the text on its screen.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}
