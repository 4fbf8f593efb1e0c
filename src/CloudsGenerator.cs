/*
 * Fills the view of the main orthographic camera with clouds: three at random positions inside the
 * view, then one just past its right edge, repeated every 2 to 10 seconds.
 */
using UnityEngine;

public class CloudsGenerator : MonoBehaviour
{
    [SerializeField] private GameObject _cloudPrefab;
    private Vector2 _lastCloud;
    private Vector2 _cameraSize;

    private void Start()
    {
        float height = Camera.main.orthographicSize * 2f;
        // Height scaled by the screen aspect ratio, e.g. height 10 on a 1920x1080 screen gives
        // about 17.8.
        float width = height / Screen.height * Screen.width;
        _cameraSize = new Vector2(width, height);
        for (int i = 0; i < 3; i++)
        {
            AddCloud();
        }
        AddCloudOutside();
    }

    private void AddCloud()
    {
        GameObject cloud = Instantiate(_cloudPrefab);
        Vector2 position = new Vector2(Random.Range(0f, _cameraSize.x) - _cameraSize.x / 2f,
                                       Random.Range(0f, _cameraSize.y) - _cameraSize.y / 2f);
        cloud.transform.position = position;
    }

    private void AddCloudOutside()
    {
        GameObject cloud = Instantiate(_cloudPrefab);
        // x falls between 1 and 1.5 view widths, beyond the right edge of a view centred on the
        // origin.
        Vector2 position = new Vector2(Random.Range(0f, _cameraSize.x / 2f) + _cameraSize.x,
                                       Random.Range(0f, _cameraSize.y) - _cameraSize.y / 2f);
        cloud.transform.position = position;
        // Reschedules itself by name, so spawning repeats without end.
        Invoke("AddCloudOutside", Random.Range(2f, 10f));
    }
}
