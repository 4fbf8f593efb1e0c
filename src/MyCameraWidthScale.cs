using UnityEngine;

/// <summary>
/// Set width of camera view.
/// </summary>
public class MyCameraWidthScale : MonoBehaviour
{
	// reference to camera component
	[SerializeField] private Camera _camera;
	// maximum and minimum camera orthographic sizes
	private const float MIN_CAMERA_ORTHOGRAPHIC_SIZE = 3.97f;
	/// <summary>
	/// Clamping can leave the view narrower or wider than _value, e.g. a 4:3 screen gives 19.2 *
	/// 0.75 / 2 = 7.2, clamped to 5.38.
	/// </summary>
	private const float MAX_CAMERA_ORTHOGRAPHIC_SIZE = 5.38f;

	// desired width of view in world units
	[SerializeField] private float _value = 19.2f;

	/// <summary>
	/// Orthographic size is half the view height, so half the wanted width times height/width
	/// yields that width; 1080x1920 landscape gives 19.2 * 0.5625 / 2 = 5.4.
	/// </summary>
	void Start()
	{
		// height/width proportion of the screen
		float heightToWidth = (float) Screen.height / Screen.width;
		
		// calculate camera orthographic size value
		float size = _value * heightToWidth / 2;
		
		// set max/min camera size value;
		if (size > MAX_CAMERA_ORTHOGRAPHIC_SIZE)
		{
			size = MAX_CAMERA_ORTHOGRAPHIC_SIZE;
		}
		else if (size < MIN_CAMERA_ORTHOGRAPHIC_SIZE)
		{
			size = MIN_CAMERA_ORTHOGRAPHIC_SIZE;
		}
		
		// set new view width/height proportion
		_camera.orthographicSize = size;
	}

	void Update()
	{

	}
}
