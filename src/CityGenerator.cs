using UnityEngine;
using System.Collections.Generic;

public class CityGenerator : MonoBehaviour
{
	public GameObject cube;

	public Material FinishMaterial;
	public GameObject FinishTitle;

	private GameObject ft;

	private GameObject player;

	// распределение объектов в сгенерированном мире
	private void Start () 
	{
		player = GameObject.FindGameObjectWithTag ("Player");

		// World is a grid of worldSize by worldSize cells, each 10 units wide; the ground plane is
		// scaled by worldSize and centred, since a Unity plane spans 10 units at scale 1.
		int worldSize = Random.Range (10, 20);
		transform.localScale = new Vector3 (worldSize, 1, worldSize);
		transform.position = new Vector3 (worldSize / 2f * 10f, 0, worldSize / 2f * 10f);

		for (int i = 0; i < worldSize; i++) {
			for (int j = 0; j < worldSize; j++) {

				int maxHeight = 20;
				// Only cells strictly between 30% and 70% of the grid count as central; with
				// worldSize 10 that is i and j from 4 to 6.
				if (i > worldSize * 0.3f && i < worldSize * 0.7f && j > worldSize * 0.3f && j < worldSize * 0.7f) {
					maxHeight = 30; // более высокие объекты в центре
				}

				// Random.Range with ints excludes the upper bound, so heights run from maxHeight/2
				// to maxHeight-1, e.g. 10..19 outside the centre.
				int height = Random.Range (maxHeight / 2, maxHeight);
				int length = Random.Range (5, 9);
				// Float Range is inclusive; for length 6 the shift lies in 3.5..8.5, so a block starts
				// at least half a unit into its cell, and one 6 or more wide can reach into the next.
				float xShift = Random.Range (length / 2f + 0.5f, length + length / 2f - 0.5f);
				float zShift = Random.Range (length / 2f + 0.5f, length + length / 2f - 0.5f);

				GameObject b = Instantiate (cube, new Vector3 (i * 10 + xShift, height / 2f, j * 10 + zShift), Quaternion.identity);
				b.transform.localScale = new Vector3 (length, height, length);

				// The player starts on top of the first block, one unit above its roof.
				if (i == 0 && j == 0 && player != null) {
					player.transform.position = new Vector3 (b.transform.position.x, height + 1, b.transform.position.z);
				}
			}
		}

		if (player != null) {
			CreateFinish ();
		}
	}

	// добавить финиш на случайный объект вдали от игрока
	void CreateFinish()
	{
		GameObject[] cubes = GameObject.FindGameObjectsWithTag ("Cube");
		if (cubes.Length > 0) {
			// Half the plane's width in world units; only blocks farther than this from the start
			// can become the finish.
			float maxDistance = GameObject.FindGameObjectWithTag ("Respawn").transform.localScale.x / 2f * 10f;
			List<GameObject> list = new List<GameObject> ();

			foreach (GameObject c in cubes) {
				if (Vector3.Distance (c.transform.position, player.transform.position) > maxDistance) {
					list.Add (c);
				}
			}

			if (list.Count > 0) {
				GameObject c = list [Random.Range (0, list.Count)];
				c.GetComponent<Renderer> ().material = FinishMaterial;

				// The finish block is marked by having a child; PlayerController detects the
				// finish through childCount, so only this block may get children.
				ft = Instantiate (FinishTitle, Vector3.zero, Quaternion.identity, c.transform);
				ft.transform.localPosition = new Vector3 (0, 0.75f, 0);
				ft.transform.LookAt (player.transform);
			}
		}
	}

	// заставить таблицу с надписью финиша повернуться к игроку
	void LateUpdate () 
	{
		if (player != null) {
			// Only yaw follows the player; keeping the sign's own height stops it tilting up or
			// down.
			ft.transform.LookAt (new Vector3 (player.transform.position.x, ft.transform.position.y, player.transform.position.z));
		}
	}
}
