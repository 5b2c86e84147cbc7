/*
 * Contract for objects that cache and clear references, with a priority and a settable id.
 */
using UnityEngine;

public interface ICacheable
{
	void CacheObjects();
	void ClearObjects();
	int orderPriority { get; }
	int uuid { get; }

	void SetID(int id);
}
