using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		// for convenience this is registered in OnEnable and Unregistered in OnDisable, but you should consider registering it in Awake/Start and Unregistering in OnDestroy/OnDisable
		// or in your Init()/Shutdown() method, but be carefull if this object is a Singleton since OnEnable/OnDisable may be called multiple times
		public virtual void OnEnable()
		{
			// The Contains check keeps this manager from being added twice when OnEnable runs
			// repeatedly; LocalizeAll(true) then re-translates so texts pick up these parameters.
			if (!LocalizationManager.ParamManagers.Contains(this))
			{
				LocalizationManager.ParamManagers.Add(this);
				LocalizationManager.LocalizeAll(true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove(this);
		}

	    /// <summary>
	    /// Returns null for every name; subclasses override this to supply values.
	    /// </summary>
	    public virtual string GetParameterValue(string ParamName)
	    {
	        return null;
	    }
	}
}
