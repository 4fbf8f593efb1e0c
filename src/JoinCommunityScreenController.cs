/*
 * A prompt where both choices report to AnalyticsHelper whether the player accepted; accepting
 * opens an external page; both then destroy the screen.
 */
using UnityEngine;
using UnityEngine.UI;


public class JoinCommunityScreenController : MonoBehaviour
{
	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}

	public void LazyClicked()
	{
		AnalyticsHelper.DeveloperCommunityScreenDone(false);
		Destroy(gameObject);
	}

	public void GoClicked()
	{
		AnalyticsHelper.DeveloperCommunityScreenDone(true);
		Application.OpenURL("https://community.example/studio");
		Destroy(gameObject);
	}
}
