// Stand-in for Unity UI (UnityEngine.UI): a plain headless replacement, not the package. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();

        // Would redraw the selected option; nothing is drawn and the game reads no selection.
        public void RefreshShownValue() { }
    }
}
