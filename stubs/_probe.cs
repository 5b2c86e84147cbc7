namespace UnityEngine { } namespace UnityEngine.SceneManagement { } namespace UnityEngine.UI { } namespace Steamworks { }
