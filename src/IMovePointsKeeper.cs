using UnityEngine;

public interface IMovePointsKeeper
{
    /// <summary>
    /// Points are numbered from 1 in walking order.
    /// </summary>
    Vector3 GetMovePoint(int number);
}
