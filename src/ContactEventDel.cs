/*
 * Contact callback carrying the contact type, the other object, the contact point and the normal.
 */
using UnityEngine;

public delegate void ContactEventDel(ContactEventType type, GameObject other, Vector3 point, Vector3 normal);

public enum ContactEventType
{
	add,
	remove,
	/// <summary>
	/// Enter is an alias of add and shares its value, 0.
	/// </summary>
	Enter = add
}
