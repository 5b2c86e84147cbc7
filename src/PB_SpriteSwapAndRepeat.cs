/*
 * Chains a swap bar to a repeat bar: a full swap bar raises the repeat bar's tick count, and each
 * change of that count moves the swap bar to the matching slot in swapBarLocations. Start wires
 * both handlers and places the bar at slot 0, as DoReset also does.
 */
using UnityEngine;
using System.Collections.Generic;

public class PB_SpriteSwapAndRepeat : MonoBehaviour, IResetable
{

    public Color color;

    public PB_SpriteSwap swapProgressBar;
    public PB_SpriteRepeat repeatProgressBar;

    public List<Vector3> swapBarLocations = new List<Vector3>();
    private int _currentTick;

    public bool autoSetRepeatProgress = true;

    #region IResetable

    public event ResetEventDel OnReset;

    /// <summary>
    /// The setter moves the swap bar, so every value assigned must index swapBarLocations; an empty
    /// list fails even for 0.
    /// </summary>
    protected int currentTick
    {
        get { return _currentTick; }
        set
        {
            _currentTick = value;
            swapProgressBar.transform.localPosition = swapBarLocations[value];
        }

    }


    public int resetPriority
    {
        get { return 1000; }
    }

    public void DoReset()
    {
        currentTick = 0;
    }

    #endregion


    void Start()
    {
        swapProgressBar.OnProgressChanged += new ProgressEventDel(SwapBarProgressHandler);
        repeatProgressBar.OnProgressChanged += new ProgressEventDel(RepeatBarProgressHandler);
        currentTick = 0;

    }


    private void SwapBarProgressHandler(float value)
    {
        if (autoSetRepeatProgress)
        {

            // Progress falling to zero while on the first slot also clears the repeat bar.
            if (value == 0 && currentTick == 0 && autoSetRepeatProgress)
            {
                repeatProgressBar.progress = 0;

            }

            if (value >= 1)
            {
                // A full swap bar sets the repeat progress, a tick count, to the ticks filled so far.
                repeatProgressBar.progress = currentTick + 1;


            }
        }

    }


    /// <summary>
    /// With three slots, repeat progress 2 moves the swap bar to slot 2 and progress 5 keeps it
    /// there.
    /// </summary>
    private void RepeatBarProgressHandler(float value)
    {
        // The repeat value counts ticks; clamped so a full bar stays on the last slot.
        currentTick = Mathf.Clamp((int)value, 0, swapBarLocations.Count - 1);
    }




    void OnDrawGizmos()
    {

        // Display the swap bar locations
        Gizmos.color = color;

        Vector3 post = new Vector3();
        foreach (Vector3 v in swapBarLocations)
        {
            post = transform.localToWorldMatrix.MultiplyPoint3x4(v);
            Gizmos.DrawWireSphere(post, 0.1f);
        }
    }


}
