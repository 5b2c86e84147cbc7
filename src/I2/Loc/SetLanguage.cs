using UnityEngine;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage")]
	public class SetLanguage : MonoBehaviour
	{
		// Sets the current language to the desired value.
		public string _Language;

		void OnClick () { ApplyLanguage (); }

		public void ApplyLanguage ()
		{
		#if UNITY_EDITOR
			if (!Application.isPlaying)
			{
				LocalizationManager.InitializeIfNeeded();
				if (!LocalizationManager.HasLanguage( _Language ))
				{
					Debug.LogWarning("Language '" + _Language + "' not registered. Please add it to the Language Source via the DevTool Panel or just make sure it has a translation in any terms");
					return;
				}
			}
		#endif

			if (LocalizationManager.HasLanguage( _Language, true, true))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
