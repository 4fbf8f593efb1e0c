/*
 * Stores move point positions by 1-based number in a 40-slot array, and returns the highest stored
 * point when a larger number is asked for.
 */
using UnityEngine;

public class PathFinder: IMovePointsKeeper
{
	private Vector3[] _movePointPositions;
	private int _maxNumber;

	public void AddMovePoint(Vector3 position, int number)
	{
		if (_movePointPositions == null) _movePointPositions = new Vector3[40];
		// Number 1 uses index 0, so numbers must run from 1 to 40.
		_movePointPositions[number-1] = position;
		if (_maxNumber < number) _maxNumber = number;
	}

	public Vector3 GetMovePoint(int number)
	{
		if (number > _maxNumber) number = _maxNumber;
		return _movePointPositions[number-1];
	}
	
	public Vector3 GetLastMovePoint()
	{
		return GetMovePoint(_maxNumber);
	}
}
