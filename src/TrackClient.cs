using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object for moving along a track.
/// </summary>
public class TrackClient : Actor, IResetable {
	/// <summary>
	/// Speed, track and start node are stored at start so DoReset can restore them.
	/// </summary>
	private AudioSource audio;
	public Track track;
	protected Track _def_track;
	
	[SerializeField]
	protected TrackNode _currentNode;
    public TrackNode currentNode { get { return _currentNode; } }
	protected TrackNode _def_currentNode;
	
	public float speed = 0; //movement speed
	protected float _def_speed;
	
	[SerializeField]
	protected int _resetPriority = 90;
	public int resetPriority { get { return _resetPriority; } }
	
	protected bool _moving = false;
	public bool moving { get { return _moving; } }
	
	public AudioClip movingSound;
	public float movingSoundVolume = 1;
	
	protected float distTraveled = 0;
	protected float distToTravel = 0;
	
	protected TrackNodeConnection currentConnection;
	protected int currentStep = 0;
	protected int totalSteps = 0;
	protected List<TrackNodeConnection> path = new List<TrackNodeConnection>(); //the path object
	
	/// <summary>
	/// Displacement for the current frame, kept so subclasses overriding Movement can read it.
	/// </summary>
	protected Vector3 d;
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	public override void OnStart() {
		base.OnStart ();
		audio = GetComponent<AudioSource> ();
		
		_def_currentNode = currentNode;
		_def_track = track;
		_def_speed = speed;
	}
	
	/// <summary>
	/// Occurs when any node is reached.
	/// </summary>
	public event TrackNodeReachedDel OnTrackNodeReached;
	/// <summary>
	/// Occurs when the final node is reached.
	/// </summary>
	public event TrackNodeReachedDel OnLastNodeReached;
	/// <summary>
	/// Called every frame. If <see cref="TrackClient.moving"/> is true, the TrackClient will move along.
	/// </summary>
	public override void Update() {
		if (moving) {
			// A node counts as reached once the distance covered meets or passes the segment
			// length, and the client is then placed on the node's position.
			if (distTraveled >= distToTravel) {
				transform.position = currentConnection.toNode.transform.position;
				if (OnTrackNodeReached != null) {
					OnTrackNodeReached(currentConnection.toNode); //run the event!
                }
				
				if (currentStep < totalSteps - 1) { //Path has more nodes
					currentStep++;
					_currentNode = currentConnection.toNode;
					currentConnection = path[currentStep];
					distTraveled = 0;
					distToTravel = currentConnection.vectFromTo.magnitude;
				} else { //The end of the path
					if (OnLastNodeReached != null) {
						// The listener receives the final node reached.
						OnLastNodeReached(currentConnection.toNode);	//run the event!						
					}

                    _currentNode = currentConnection.toNode;
					
					currentConnection = null;
					path.Clear(); //clear the path
					_moving = false;
                    
                    if (audio != null) { 
                        audio.Stop();
                    }
				}
			}
			else { //update our position if the end is not within this time step
				Movement();
			}
		}
	}
	
	public virtual void Movement() {
		// Weight scales the speed on each connection; a weight of 2 moves twice as fast.
		d = currentConnection.vectFromTo.normalized * speed * currentConnection.weight * Time.deltaTime;
		distTraveled += d.magnitude;
		transform.position += d;
	}
	
	/// <summary>
    /// Allows TrackClient to respond to movement modifications.
	/// </summary>
	public virtual void DoMovement(TrackNodeMove tnm) {
		GoToNode(tnm.targetNode.uuid);
	}
	
	/// <summary>
    /// Tells the TrackClient to move to "node".
	/// </summary>
	public virtual void GoToNode(int node) {
		if (!track.NodeInRange(node)) {
			return;
		}
		
		// The path starts from currentNode, meaning the last node reached; when a move is in
		// progress, the segment under way is finished first and the path continues from its end.
		List<TrackNodeConnection> newPath;
		if (moving) {
			newPath = track.FindPath(currentConnection.toNode, track.nodes[node]);
			if (newPath != null)
				newPath.Insert(0, currentConnection);
		} else {
			newPath = track.FindPath(currentNode, track.nodes[node]);
		}
		if (newPath != null && newPath.Count > 0) {
			
			Debug.Log(this + " moving from " + currentNode.uuid + " to " + node);
			
			path = newPath;
			totalSteps = path.Count;
			currentStep = 0;
			currentConnection = path[0];
			// When a move is already under way, the segment in progress keeps its distances.
			if (!moving) {
				distToTravel = currentConnection.vectFromTo.magnitude;
				distTraveled = 0;
			}
			_moving = true;
			
		    if (audio != null && movingSound != null) {
                audio.clip = movingSound;
                audio.volume = movingSoundVolume;
                audio.Play();
            }
		}
	}
	
	/// <summary>
    /// Occurs when the TrackClient is reset
	/// </summary>
	public event ResetEventDel OnReset;
	/// <summary>
    /// Resets the track and position of client.
	/// </summary>
	public virtual void DoReset() {
		track = _def_track;
        speed = _def_speed;
		
		_currentNode = _def_currentNode;
		// Puts the client back at its start node and resets its rotation to that node's target
		// rotation, whatever the value of alterRotation.
		transform.position = currentNode.transform.position;
		transform.rotation = Quaternion.Euler(currentNode.targetRotation);
		
		path.Clear ();
		_moving = false;
		
		if (OnReset != null) {
			OnReset();
		}
	}
}
