/*
 * Shows a count as a row of sprites, one per entry in tickLocations. OnStart clones the
 * _spriteInstance prefab once per location into sprites; UpdateUI reads progress as the number of
 * filled ticks and makes that many leading sprites opaque and the rest transparent. Without a
 * prefab carrying a tk2dSprite, no clones are made.
 */
using UnityEngine;
using System.Collections.Generic;

public class PB_SpriteRepeat : ProgressBar
{
    public List<Vector3> tickLocations = new List<Vector3>();
    protected int _numTicks;
    protected int _currentTick;

    [SerializeField]
    protected Transform _spriteInstance;
    List<Transform> spriteInstance = new List<Transform>();
    public List<tk2dSprite> sprites = new List<tk2dSprite>();



    private tk2dSprite _baseSprite;
    protected int numFrames = -1;

    #region Properties

    public int numTicks
    {
        get { return _numTicks; }
    }

    public int currentTick
    {
        get { return _currentTick; }
    }
    #endregion

    #region Base Methods

    public override void OnStart()
    {
        base.OnStart();

        _numTicks = tickLocations.Count;

        _baseSprite = GetComponent<tk2dSprite>();

        if (_spriteInstance != null)
        {

            _baseSprite = _spriteInstance.gameObject.GetComponent<tk2dSprite>();

            if (_baseSprite != null)
            {
                for (int i = 0; i < tickLocations.Count; i++)
                {
                    spriteInstance.Add(Instantiate(_spriteInstance, tickLocations[i], _baseSprite.transform.rotation) as Transform);
                    sprites.Add(spriteInstance[i].gameObject.GetComponent<tk2dSprite>());

                    sprites[i].transform.localScale = _baseSprite.scale;
                    // x is an offset from the prefab sprite's world x, while y and z are used as
                    // absolute world values, replacing the position passed to Instantiate.
                    sprites[i].transform.position = new Vector3(_baseSprite.transform.position.x + tickLocations[i].x, tickLocations[i].y, tickLocations[i].z);

                }
                Debug.LogError(sprites.Count + "Sprites created");
            }
        }


    }

    public override void UpdateUI()
    {
        base.UpdateUI();

        // Progress 3 gives _currentTick 2, lighting sprites 0 to 2; progress 0 gives -1, so all
        // are transparent.
        _currentTick = ((int)progress) - 1;


        for (int i = 0; i < sprites.Count; i++)
        {
            // A count past the last tick shows only the first sprite: with 5 ticks, progress 6
            // gives 5 and only sprite 0 stays opaque.
            if (_currentTick >= _numTicks)
            {
                if (i == 0)
                {
                    sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 1);
                }
                else
                {
                    sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0);

                }
            }
            else if (i <= _currentTick)
            {
                sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 1);
            }
            else
            {
                sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0);

            }
        }



    }

    #endregion
    void OnDrawGizmos()
    {

        // Display the tick locations
        Gizmos.color = Color.red;

        Vector3 post = new Vector3();
        foreach (Vector3 v in tickLocations)
        {
            // The gizmo places each location in this object's local space.
            post = transform.localToWorldMatrix.MultiplyPoint3x4(v);
            Gizmos.DrawWireSphere(post, 0.1f);
        }
    }

}
