using UnityEngine;

/// <summary>
/// Has no behaviour of its own beyond ScreenBase.
/// </summary>
public class WindowHowToPlay : ScreenBase
{
	// Use this for initialization
	void Start () 
    {        
	}

    // Update is called once per frame
    void Update () 
    {	
	}
}
