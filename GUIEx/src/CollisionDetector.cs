/*
 * Each physics step, tests every pair of cars found at Awake and flags both cars when their
 * closest approach falls within avoidTime, comes within collisionDistance and their boxes overlap
 * at that time.
 */
using UnityEngine;

public class CollisionDetector : MonoBehaviour
{
	private Car[] carList;
	public float collisionDistance = 30f;
	public float avoidTime = 4f;

	private void Awake()
	{
		carList = (Car[])FindObjectsOfType(typeof(Car));
	}

	private void FixedUpdate()
	{
		// j starts at i + 1, so each unordered pair is checked once.
		for (int i = 0; i < carList.Length - 1; i++)
		{
			Car carA = carList[i];
			for (int j = i + 1; j < carList.Length; j++)
			{
				Car carB = carList[j];

				float predictedTime = carA.PredictNearestApproachTime(carB);
				if (predictedTime >= 0f && predictedTime <= avoidTime)
				{
					float predictedDistance = carA.ComputeNearestApproach(carB, predictedTime);
					if (predictedDistance <= collisionDistance)
					{
						if (carA.WillCollide(carB, predictedTime))
						{
							carA.SetPotentialCollision(carB, predictedTime);
							carB.SetPotentialCollision(carA, predictedTime);
						}
					}
				}
			}
		}
	}
}
