/*
 * Contract that loads an asset of type T, a UnityEngine.Object, from a bundle path.
 */
using UnityEngine;

namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
		T LoadFromBundle<T>( string path ) where T : Object;
	}
}
