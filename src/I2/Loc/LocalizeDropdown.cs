/*
 * Fills a UI Dropdown's options with translations of the listed terms. It refreshes on Start, on
 * enable and whenever LocalizationManager raises its localize event. OnLocalize skips the work
 * while the component or its object is inactive or no language is set. UpdateLocalization rebuilds
 * the options in term order, then refreshes the shown caption.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/Localize Dropdown")]
	public class LocalizeDropdown : MonoBehaviour
	{
		public List<string> _Terms = new List<string>();
		
		
		public void Start()
		{
			// Subscribed in Start and removed only in OnDestroy, so disabled instances still get
			// events, but OnLocalize returns early for them.
			LocalizationManager.OnLocalizeEvent += OnLocalize;
			OnLocalize();
		}

		public void OnDestroy()
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
		}

		void OnEnable()
		{
			OnLocalize();
		}


	    public void OnLocalize()
	    {
	        if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
	            return;

	        if (string.IsNullOrEmpty(LocalizationManager.CurrentLanguage))
	            return;

	        UpdateLocalization();
	    }

		public void UpdateLocalization()
		{
			Dropdown dd = GetComponent<Dropdown>();
			if (dd == null) return;

			// Options are rebuilt from scratch, one per term, replacing any set in the editor.
			dd.options.Clear();
			foreach (string Term in _Terms)
			{
				string translation = LocalizationManager.GetTermTranslation (Term);
				dd.options.Add (new Dropdown.OptionData (translation));
			}
			dd.RefreshShownValue();
		}
	}
}
