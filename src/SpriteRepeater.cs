/*
 * Keeps one base sprite plus a row of copies that repeat in one direction, all handled through
 * SpriteManager by sheet and sprite index. Slot 0 of sprites holds the base sprite and later slots
 * hold the copies. SetSprite must run first, then SetAnimation and SetFrame, because AddSprites
 * reads animFrames[currentFrame] and UpdateOffset uses the frame's size. Changing the overlap,
 * direction, frame or repeat count recomputes the mesh offset of each copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// As a struct, calls made on a copy leave the stored value's fields unchanged, so it must be
/// changed where it is stored.
/// </summary>
public struct SpriteRepeater {
	private int _sheetIndex;
	public int sheetIndex {
		get {
			return _sheetIndex;
		}
	}

	private int _spriteIndex;
	public int spriteIndex {
		get {
			return _spriteIndex;
		}
	}


	private Transform _transform;
	public Transform transform {
		get {
			return _transform;
		}
	}

	private string _animationName;
	public string animationName {
		get {
			return _animationName;
		}
	}

	private int _currentFrame;
	public int currentFrame {
		get {
			return _currentFrame;
		}
	}

	private int _repeatCount;
	public int repeatCount {
		get {
			return _repeatCount;
		}
	}

	private SpriteRepeatDirection _repeatDirection;
	public SpriteRepeatDirection repeatDirection {
		get {
			return _repeatDirection;
		}
	}

	private Vector3 _overlap;
	public Vector3 overlap {
		get {
			return _overlap;
		}
	}

	private int _layer;
	public int layer {
		get {
			return _layer;
		}
	}

	private Vector3 _spriteSize;
	public Vector3 spriteSize {
		get {
			return _spriteSize;
		}
	}

	private int[] animFrames;
	private int[] sprites;

	private Vector3 offset;

	public void SetSprite(int inSheetIndex, int inSpriteIndex) {
		_sheetIndex = inSheetIndex;
		_spriteIndex = inSpriteIndex;
		_transform = SpriteManager.GetSpriteTransform (sheetIndex, spriteIndex);
		// Slot 0 is overwritten rather than replaced so that copies already added keep their
		// indices.
		if (sprites == null || sprites.Length <= 0) {
			sprites = new int[]{inSpriteIndex};
		} else {
			sprites[0] = inSpriteIndex;
		}
	}

	public bool SetAnimation(string inAnimationName){
		_animationName = inAnimationName;
		animFrames = SpriteManager.instance.spriteSheets [sheetIndex].GetAnimFrames(animationName);
		return true;
	}

	public bool SetFrame(int frame){
		// Out-of-range frames are clamped, so with 5 frames a request for frame 7 becomes frame 4.
		_currentFrame = Mathf.Clamp (frame, 0, animFrames.Length - 1);
		_spriteSize = SpriteManager.GetFrameUnitDims (sheetIndex, animFrames[currentFrame]);
		UpdateOffset ();
		return true;
	}


	public void SetOverlap(Vector3 inOverlap){
		_overlap = inOverlap;
		UpdateOffset ();
	}

	public void SetLayer(int inLayer){
		_layer = inLayer;
		// Starts at 1, so only the copies get the layer and the base sprite keeps its own.
		for(int i = 1; i < sprites.Length; i++){
			SpriteManager.SetSpriteLayer(sheetIndex, sprites[i], inLayer);
		}
	}

	public void AddSprites(int count){
		int[] tempOld = this.sprites;
		int oldLen = this.sprites.Length;
		this.sprites = new int[this.sprites.Length + count];
		tempOld.CopyTo (this.sprites, 0);
		for (int i = oldLen; i < sprites.Length; i++) {
			// Each new copy shows the current animation frame and is given the base sprite's
			// transform.
			sprites [i] = SpriteManager.AddSprite (sheetIndex, animFrames [currentFrame], this.transform, Vector3.back, MeshWinding.CW, Color.white);
			SpriteManager.SetSpriteLayer (sheetIndex, sprites [i], this.layer);
		}
	}

	public void RemoveSprites(int count){
		int[] tempOld = this.sprites;
		// Removes from the end of the array, so count must not exceed the number of copies.
		for (int i = 1; i <= count; i++) {
			SpriteManager.RemoveSprite (sheetIndex, sprites [this.sprites.Length - i]);
		}
		this.sprites = new int[this.sprites.Length - count];
		for (int i = 0; i < sprites.Length; i++) {
			sprites[i] = tempOld[i];
		}
	}

	public void SetRepeatDirection(SpriteRepeatDirection inDirection){
		_repeatDirection = inDirection;
		UpdateOffset ();
	}

	public void SetRepeats(int inRepeatCount){
		if (inRepeatCount == this.repeatCount) {
			return;
		}
		
		// Negative counts become 0. With repeatCount 3 the row needs 4 sprites, so 2 existing
		// sprites lead to 2 being added.
		_repeatCount = Mathf.Max (inRepeatCount, 0);
		if (sprites.Length < repeatCount + 1) {
			AddSprites (repeatCount + 1 - sprites.Length);
			// Only after adding; the sprites that remain after a removal keep their earlier
			// offsets.
			UpdateOffset();
		} else if (sprites.Length > repeatCount + 1) {
			RemoveSprites(sprites.Length - (repeatCount + 1));
		}
	}

	void UpdateOffset(){
		// The offset builds up per copy: going right with a size x of 1, an overlap x of -0.1 and
		// a base x of 0, copy 1 sits at 0.9 and copy 2 at 1.8.
		offset = SpriteManager.GetSpriteMeshOffset (sheetIndex, spriteIndex);
		for (int i = 1; i < sprites.Length; i++) {
			switch (repeatDirection) {
			case SpriteRepeatDirection.right:
				offset.x += spriteSize.x + overlap.x;
				offset.y += overlap.y;
				offset.z += overlap.z;
				break;
			case SpriteRepeatDirection.left:
				offset.x -= spriteSize.x + overlap.x;
				offset.y += overlap.y;
				offset.z += overlap.z;
				break;
			case SpriteRepeatDirection.up:
				offset.x += overlap.x;
				offset.y += spriteSize.y + overlap.y;
				offset.z += overlap.z;
				break;
			case SpriteRepeatDirection.down:
				offset.x += overlap.x;
				offset.y -= spriteSize.y + overlap.y;
				offset.z += overlap.z;
				break;
			}
			SpriteManager.SetSpriteMeshOffset (sheetIndex, sprites [i], offset);
		}
	}

	public void ClearSprites(){
		// Only resets the fields and calls no RemoveSprite, so the SpriteManager entries are left
		// as they are.
		sprites = new int[0];
		_repeatCount = 0;
		_sheetIndex = -1;
		_spriteIndex = -1;
	}
}

public enum SpriteRepeatDirection{
	right,
	left,
	up, 
	down
}
