using UnityEngine;

public class MyScreenCapture : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.S))
		{
			CaptureScreenshot();
		}
	}
	
	public void CaptureScreenshot()
	{
		// The random suffix only makes overwriting an earlier screenshot of the same level
		// unlikely, never impossible.
		string path = "Screens/level_"+GameController.SelectedLevel+"_"+Random.Range(1, 10000)+".png";
		ScreenCapture.CaptureScreenshot(path);
		Debug.Log("Screen saved "+path);
	}
}
