/*
 * Spins its object about the Y axis at 60 degrees per second and asks the game board to destroy it
 * when a trigger touches a tagged block, object, player or enemy.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour 
{
	private float rotSpeed = 60f;

	void OnTriggerEnter(Collider collision)
	{
		if (collision.gameObject.tag == "BLOCK" ||
		   	collision.gameObject.tag == "OBJECT" ||
		   	collision.gameObject.tag == "PLAYER" ||
		   	collision.gameObject.tag == "ENEMY")
		{
			WorldEngine.Instance.MyGameBoard.DestroyNumber(gameObject);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		transform.Rotate(0f, rotSpeed * Time.deltaTime, 0f);
	}
}
