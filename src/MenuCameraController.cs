/*
 * Moves the menu camera in a circle around a cube near the middle of the generated world. While
 * target is still Vector3.zero, each frame looks for cubes whose x and z both lie between 35% and
 * 65% of the world span and picks one at random. Moving sideways while always looking at one fixed
 * point makes the camera orbit it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuCameraController : MonoBehaviour 
{
	public uint speed;

	private Vector3 target;

	// выбрать цель в центре мира и облетать камерой вокруг нее
	void LateUpdate () {
		if (target == Vector3.zero) {
			GameObject[] cubes = GameObject.FindGameObjectsWithTag ("Cube");
			if (cubes.Length > 0) {
				List<GameObject> list = new List<GameObject> ();
				Transform respawn = GameObject.FindGameObjectWithTag ("Respawn").transform;

				// The world span is the Respawn scale times 10; with scale 15 the window is 52.5
				// to 97.5 on both axes.
				double minValue = respawn.localScale.x * 10 * 0.35;
				double maxValue = respawn.localScale.x * 10 * 0.65;
				foreach (GameObject c in cubes) {
					if (c.transform.position.x > minValue && c.transform.position.x < maxValue &&
					    c.transform.position.z > minValue && c.transform.position.z < maxValue) {
						list.Add (c);
					}
				}

				if (list.Count > 0) {
					target = list [Random.Range (0, list.Count)].transform.position;
				}
			}
		}

		transform.Translate (Vector3.right * Time.deltaTime * speed);
		transform.LookAt(target);
	}
}
