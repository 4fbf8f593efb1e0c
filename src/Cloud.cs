/*
 * Gives a cloud a random size and a constant leftward drift.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private float _speed;
    private Transform _tr;

    private void Start()
    {
        _tr = transform;
        float scale = Random.Range(1f, 2f);
        _tr.localScale = new Vector3(scale, scale, 1f);
        // Negated, so the cloud moves left at 0.2 to 1 world units per second.
        _speed = -Random.Range(0.2f, 1f);
    }

    private void Update()
    {
        _tr.Translate(new Vector3(_speed * Time.deltaTime, 0f, 0f));
    }
}
