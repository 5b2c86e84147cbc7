/*
 * Each frame, turns every listed MenuSelection object on while this object's Camera is enabled and
 * off otherwise.
 */
using UnityEngine;

public class MenuSelectionControl : MonoBehaviour 
{
	public MenuSelection[] MenuSelections;
	
	void Start()
	{
	}
	
	void Update()
	{
		if(GetComponent<Camera>().enabled)
		{
			foreach(MenuSelection menuSelection in MenuSelections)
			{
				menuSelection.gameObject.SetActive(true);
			}
		}
		else
		{
			foreach(MenuSelection menuSelection in MenuSelections)
			{
				menuSelection.gameObject.SetActive(false);
			}
		}
	}
}
