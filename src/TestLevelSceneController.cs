/*
 * A Unity component for a scene: Unity calls Start once before the first frame and Update every
 * frame, and CloseClicked is public so other code can call it.
 */
using UnityEngine;

public class TestLevelSceneController : MonoBehaviour {
	private void Start () {
    }

	private void Update () {

    }

    public void CloseClicked() {
    }
}
