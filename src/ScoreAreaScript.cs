/*
 * When a Car-tagged collider enters, passes its value, collider height, speed and multiplier to
 * GameManager.AddScore, then ends the vehicle's route.
 */
using UnityEngine;

public class ScoreAreaScript : MonoBehaviour
{
	private GameManager gm;

	private void Start ()
	{
		gm				= GameManager.instance;
	}

	private void Update ()
	{

	}

	private void OnTriggerEnter2D (Collider2D collision)
	{
		if (collision.CompareTag("Car"))
		{
			GameManager.instance.AddScore(
				collision.GetComponent<VehicleScript>().value,
				collision.GetComponent<BoxCollider2D>().size.y,
				collision.GetComponent<VehicleScript>().speed,
				collision.GetComponent<VehicleScript>().carMultiplier
				);

			collision.GetComponent<VehicleScript>().RouteFinished();
		}
	}
}
