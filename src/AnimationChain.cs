/*
 * Plays a list of sprite animations as a chain, alternating between two SpriteAnimators so that
 * each next animation starts before the previous one ends. CacheObjects must run first. It wires
 * the linked triggers and copies each sprite component's sheet, sprite and animation name into
 * parallel arrays. While one animator plays, reaching transitionFrame starts the other and
 * advances currentIndex, wrapping to 0. An animator that finishes is reloaded with the following
 * entry. The chain stops when currentIndex is 0 and an animator reports pauseFrame, then returns
 * every sprite to its resting frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationChain : MonoBehaviour, ICacheable, IResetable 
{
	public List<SpriteComponent> spriteComponents = new List<SpriteComponent>();
	public int transitionFrame = 4;
	public float duration = 1.0f;
	public List<TriggerLink> triggers = new List<TriggerLink>();

	protected int[] sheetIndices;
	protected int[] spriteIndices;
	protected string[] animNames;
	protected int currentIndex;
	protected int pauseFrame;
	/// <summary>
	/// Maps each linked trigger to its link so TriggerEventHandler can find the state it waits for.
	/// Dictionary.Add throws if the same trigger is listed twice.
	/// </summary>
	protected Dictionary<Trigger, TriggerLink> triggerLinkMap = new Dictionary<Trigger, TriggerLink>();
	/// <summary>
	/// One animator plays the current entry while the other holds the next one ready.
	/// </summary>
	protected SpriteAnimator animator1 = new SpriteAnimator();
	protected SpriteAnimator animator2 = new SpriteAnimator();
	protected bool _isPlaying;

	public event FrameChangedDel OnIndexChange;
	public event ResetEventDel OnReset;

	public bool isPlaying { get { return _isPlaying; } }
	public int resetPriority { get { return 0; } }
	public int orderPriority { get { return 0; } }
	protected int _uuid;
	public int uuid { get { return _uuid; } }

	public void SetID(int id)
	{
		_uuid = id;
	}

	public void CacheObjects()
	{
		foreach(var triggerLink in triggers)
		{
			if(triggerLink.trigger == null)
			{
				Debug.LogError(ToString() + " has a null trigger");
				continue;
			}
			triggerLink.trigger.OnTriggerTouchChange += TriggerEventHandler;
			triggerLinkMap.Add(triggerLink.trigger, triggerLink);
		}

		int numSprites = spriteComponents.Count;
		sheetIndices = new int[numSprites];
		spriteIndices = new int[numSprites];
		animNames = new string[numSprites];
		for(int i=0; i<numSprites; i++)
		{
			var spriteComponent = spriteComponents[i];

			sheetIndices[i] = spriteComponent.sheetIndex;
			spriteIndices[i] = spriteComponent.spriteIndex;
			animNames[i] = spriteComponent.animName;
		}

		// pauseFrame is the first sprite's resting frame. Playback starts there, and the chain
		// ends when entry 0 returns to it. An empty spriteComponents list throws here.
		pauseFrame = spriteComponents[0].animFrame;

		animator1.OnChangedFrame += Animator1FrameChange;
		animator1.OnAnimationEnd += Animator1EndAnim;
		animator2.OnChangedFrame += Animator2FrameChange;
		animator2.OnAnimationEnd += Animator2EndAnim;
	}

	public void Play()
	{
		// Needs at least two entries, since entries 0 and 1 are loaded up front.
		animator1.SetSprite(sheetIndices[0], spriteIndices[0]);
		animator1.SetAnimation(animNames[0]);
		animator1.SetDuration(duration);

		animator2.SetSprite(sheetIndices[1], spriteIndices[1]);
		animator2.SetAnimation(animNames[1]);
		animator2.SetDuration(duration);

		// Only animator1 starts; animator2 waits for animator1's hand-off.
		animator1.PlayAt(pauseFrame);
		_isPlaying = true;
	}
	
	public void Stop()
	{
		if(isPlaying)
		{
			animator1.Stop();
			animator2.Stop();
			currentIndex = 0;
			
			// Entry 0 goes back to its pauseFrame, and every other entry to the first frame of its
			// animation.
			int[] frames = SpriteManager.GetAnimFrames(sheetIndices[0], animNames[0]);
			SpriteManager.SetSpriteFrame(sheetIndices[0], spriteIndices[0], frames[pauseFrame]);
			
			for(int i=1; i<spriteIndices.Length; i++)
			{
				frames = SpriteManager.GetAnimFrames(sheetIndices[i], animNames[i]);
				SpriteManager.SetSpriteFrame(sheetIndices[i], spriteIndices[i], frames[0]);
			}
			
			_isPlaying = false;
		}
	}

	void TriggerEventHandler(Trigger t)
	{
		// Plays only when the trigger's new state equals the state named in its link.
		if(triggerLinkMap[t].triggerState == t.state)
		{
			Play();
		}
	}

	public void ClearObjects()
	{

	}

	public void DoReset()
	{
		Stop();
	}

	void Update()
	{
		if(isPlaying)
		{
			animator1.OnUpdate();
			animator2.OnUpdate();
		}
	}

	int GetWrapIndex()
	{
		// Next entry with wrap-around: with three entries, index 2 gives 0.
		return currentIndex+1 < spriteIndices.Length ? currentIndex+1 : 0;
	}

	void Animator1FrameChange(int frame)
	{
		// Entry 0 back on its pause frame means the chain has come full circle.
		if(currentIndex == 0 && frame == pauseFrame)
		{
			Stop();
			return;
		}

		// Hands off at transitionFrame, or at the last frame when the animation is too short. With
		// transitionFrame 4 and a 3-frame animation, the hand-off happens at frame 2.
		if(frame == transitionFrame || (animator1.GetNumFrames()-1 < transitionFrame && frame == animator1.GetNumFrames()-1))
		{
			animator2.Play();

			currentIndex = GetWrapIndex();
			
			if(OnIndexChange != null)
			{
				OnIndexChange(currentIndex);
			}
		}
	}
	
	void Animator1EndAnim()
	{
		animator1.Stop();
		
		// currentIndex already advanced at the hand-off. With three entries, animator1 finishes
		// entry 0 while animator2 plays entry 1, so animator1 is loaded with entry 2.
		int wrapIndex = GetWrapIndex();
		
		animator1.SetSprite(sheetIndices[wrapIndex], spriteIndices[wrapIndex]);
		animator1.SetAnimation(animNames[wrapIndex]);
		animator1.SetDuration(duration);
	}
	
	void Animator2FrameChange(int frame)
	{
		if(currentIndex == 0 && frame == pauseFrame)
		{
			Stop();
			return;
		}

		// Same hand-off rule as Animator1FrameChange, with the animators' roles swapped.
		if(frame == transitionFrame || (animator2.GetNumFrames()-1 < transitionFrame && frame == animator2.GetNumFrames()-1))
		{
			animator1.Play();

			currentIndex = GetWrapIndex();
			
			if(OnIndexChange != null)
			{
				OnIndexChange(currentIndex);
			}
		}
	}
	
	void Animator2EndAnim()
	{
		animator2.Stop();
		
		int wrapIndex = GetWrapIndex();
		
		animator2.SetSprite(sheetIndices[wrapIndex], spriteIndices[wrapIndex]);
		animator2.SetAnimation(animNames[wrapIndex]);
		animator2.SetDuration(duration);
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "ChainIcon.png");
	}
}
