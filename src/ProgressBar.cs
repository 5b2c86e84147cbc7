using UnityEngine;

/// <summary>
/// Base of the progress bars. Holds progress and, each time it changes, redraws through UpdateUI
/// and raises OnProgressChanged with the new value. The value is not clamped: most bars read it
/// as 0 to 1, PB_SpriteRepeat as a tick count. The owner calls OnStart once it is set up.
/// </summary>
public class ProgressBar : MonoBehaviour {

	public event ProgressEventDel OnProgressChanged;

	protected float _progress;

	public float progress {
		get { return _progress; }
		set {
			if (_progress != value) {
				_progress = value;
				UpdateUI();
				if (OnProgressChanged != null)
					OnProgressChanged(_progress);
			}
		}
	}

	/// <summary>
	/// Does not draw: subclasses set their empty look here themselves.
	/// </summary>
	public virtual void OnStart() {
	}

	public virtual void UpdateUI() {
	}
}
