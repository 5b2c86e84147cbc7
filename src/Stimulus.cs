/*
 * Value type describing a sensed event: its sender, time, location, reach, type bits and maximum
 * age, plus receiver data filled in on delivery. Properties read the fields and Set methods change
 * them. As it is a struct, setters change only the copy they are called on, which is why
 * AiManager.BroadcastStimulus takes it by ref.
 */
using UnityEngine;


public struct Stimulus
{
	Actor _sender;
	/// <summary>
	/// Null until a delivery sets it.
	/// </summary>
	Actor _receiver;
	float _time;
	float _range;
	/// <summary>
	/// Bit mask of StimulusType flags, so one stimulus can carry several types, such as visual and
	/// audio together.
	/// </summary>
	int _typeMask;
	float _maxAge;
	Vector3 _location;
	/// <summary>
	/// Zero until delivery; BroadcastStimulus then sets it to the offset from location to the
	/// nearest point on the receiver's collider bounds.
	/// </summary>
	Vector3 _toReceiver;

	public Stimulus(Actor inSender, float inTime, int inTypeMask, float inMaxAge, 
		Vector3 inLocation, float inRange)
	{
		_sender = inSender;
		_time = inTime;
		_range = inRange;
		_typeMask = inTypeMask;
		_maxAge = inMaxAge;
		_location = inLocation;
		_receiver = null;
		_toReceiver = Vector3.zero;
	}

	public Actor sender{ get{return _sender;} }
	public Actor receiver{ get{return _receiver;} }
	public float time{ get{return _time;} }
	public float range{ get{return _range;} }
	public int typeMask{ get{return _typeMask;} }
	public float maxAge{ get{return _maxAge;} }
	public Vector3 location{ get{return _location;} }
	public Vector3 toReceiver{ get{return _toReceiver;} }

	public void SetRange(float val){ _range = val; }
	public void SetSender(Actor inSender){ _sender = inSender; }
	public void SetReceiver(Actor inReceiver){ _receiver = inReceiver; }
	public void SetToReceiver(Vector3 inToReceiver){ _toReceiver = inToReceiver; }
	public void SetTime(float val){ _time = val; }
	public void SetMaxAge( float val ){ _maxAge = val; }
	public void SetLocation( Vector3 inLoc ){ _location = inLoc; }

	/// <summary>
	/// Replaces the whole mask rather than adding bits.
	/// </summary>
	public void SetType(StimulusType flags){ _typeMask = (int)flags; }
}
