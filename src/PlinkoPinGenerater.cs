/*
 * Builds a staggered grid of Plinko pins at Start. There are countZ rows; even rows hold countX
 * pins, and odd rows hold one fewer, shifted by half a step. Each pin is instantiated from the
 * prefab as a child and named by its creation index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlinkoPinGenerater : MonoBehaviour
{
	[SerializeField]
	GameObject prefab;
	[SerializeField]
	float distanceX = -0.81f;
	[SerializeField]
	float distanceZ = 0.807f;

	[SerializeField]
	int countX = 7;
	[SerializeField]
	int countZ = 11;


	List<GameObject> pinList = new List<GameObject>();

	void Start ()
	{
		
		InitPin();

	}
	
	void InitPin ()
	{


		for(int i = 0; i < countZ; i++)
		{
			// Odd rows get countX - 1 pins. With the defaults 7 and 11, six rows of 7 and five
			// rows of 6 give 72 pins.
			int count = countX - i % 2;
			for(int j = 0; j < count; j++)
			{
				float x = distanceX * j;


				float z = distanceZ * i;


				// Odd rows shift by half the X spacing; with distanceX -0.81, the first pin of row
				// 1 sits at x = -0.405.
				if(i % 2 == 1)
				{
					x += distanceX / 2;
				}


			
				CreatePin(new Vector3(x,0,z));

			}
		}
		
	}

	void CreatePin(Vector3 localPos)
	{
		GameObject go = Instantiate(prefab);
		go.transform.SetParent(this.transform);

		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localPosition = localPos;

		// Pins are named by creation order, from "0" to count - 1.
		go.name = pinList.Count.ToString();

		pinList.Add(go);
	}

	void Update ()
	{
	
	}
}
