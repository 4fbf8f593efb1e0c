using UnityEngine;

public class EndPoint : MonoBehaviour
{
  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }

  /// <summary>
  /// Any 2D trigger collider with an EnemyController counts as reaching the exit; other colliders
  /// are ignored.
  /// </summary>
  private void OnTriggerEnter2D(Collider2D other)
  {
    EnemyController enemyController = other.gameObject.GetComponent<EnemyController>();
    if (enemyController) {
      enemyController.ReachEndPoint();
    }
  }
}
