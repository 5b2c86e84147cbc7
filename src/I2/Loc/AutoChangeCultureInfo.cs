/*
 * On Start, asks LocalizationManager to enable changing the culture info.
 */
using UnityEngine;

namespace I2.Loc
{
	public class AutoChangeCultureInfo : MonoBehaviour 
	{
		public void Start()
		{
			LocalizationManager.EnableChangingCultureInfo (true);
		}
	}
}
