using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Controller2D))]
public class Box : MonoBehaviour 
{	
	public Vector3 velocity;

	public LayerMask passengerMask;	//A mask telling us what can be carried by the box

	public Vector3 prevPos;		//The previous position that the box was in

	List<GameObject> passengers;	//A list of passengers the box is carrying

	Controller2D controller;	//A refereance to the controller for ease of movement

	public float gravity = -650;

	//Store Controller 2d reference, the starting position and instantiate the passengers list
	void Start()
	{
		controller = GetComponent<Controller2D>();
		prevPos = transform.position;

		passengers = new List<GameObject>();
	}

	//Whilst updating the velocity from gravity we will also need to move our player, look through the passengers
	//And check if they are in a position to move around and whether they are still colliding with the ground
	void FixedUpdate ()
	{
		velocity.y += gravity * Time.deltaTime;
		controller.Move (velocity * Time.deltaTime, false);

		// The list is rebuilt every step, so a passenger hit by several rays is moved only once.
		passengers.Clear();
		for(int i = 0; i < controller.verticalRayCount; i++)
		{
			Vector2 rayStart = controller.raycastOrigins.topLeft + (Vector2.right * (controller.verticalRaySpacing * i));
			// Reach covers how far the box moved since the last step plus one unit, e.g. a 3 unit
			// fall casts 4.
			float distance = Mathf.Abs (transform.position.y - prevPos.y) + 1f;
			RaycastHit2D[] hit = Physics2D.RaycastAll(rayStart, Vector2.up, distance, passengerMask);

			for(int j = 0; j < hit.Length; j++)
			{
				if(!passengers.Contains(hit[j].transform.gameObject))
				{
					// Passengers get the same displacement the box made this step, since prevPos
					// still holds last step's position.
					hit[j].transform.GetComponent<Controller2D>().Move((transform.position - prevPos), true);
					passengers.Add(hit[j].transform.gameObject);
				}
			}
				
		}

		// Horizontal velocity never carries over, so a push lasts only one step.
		velocity.x = 0;
		prevPos = transform.position;
	}

	void Update()
	{
		if(controller.collisions.above || controller.collisions.below)
		{
			// Vertical speed is cleared on contact so gravity does not keep building while
			// resting.
			velocity.y = 0;
		}
	}
}
