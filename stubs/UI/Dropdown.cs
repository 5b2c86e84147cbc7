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

        /// <summary>Index of the selected option.</summary>
        public int value;

        /// <summary>Keeps the selected index inside the current options after they were rebuilt.</summary>
        public void RefreshShownValue()
        {
            value = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
        }
    }
}
