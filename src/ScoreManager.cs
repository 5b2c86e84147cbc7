using UnityEngine;

using TMPro;

public class ScoreManager : MonoBehaviour 
{
	public SpriteText score;
	public SpriteText hiscore;

// Use this for initialization
	void Start () 
	{
	// Both displays start at zero here.
	score.text = 0.ToString();
	hiscore.text = 0.ToString();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
