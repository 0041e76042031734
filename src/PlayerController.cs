/*
 * Drives a first-person player over the generated cubes from CnControls input, with jumping, eased
 * motion, camera tilt, a white-fade return to spawn, and run statistics kept in PlayerPrefs. Start
 * applies the saved settings. Each FixedUpdate either moves the player or, while fallToRespawn is
 * set, advances the fade; Fall sets that flag and the fade clears it. Collision callbacks switch
 * inAir and detect the finish cube, and LateUpdate positions the camera, checks for dropping below
 * the respawn plane and counts time.
 */
using UnityEngine;
using UnityEngine.UI;
using CnControls;

public class PlayerController : MonoBehaviour 
{
	// основные параметры управления
	public float speed;
	public float jumpBoost;
	public float rotationSpeed;
	public float draftSpeed;

	private bool fadeIn = true;
	private bool inAir;
	private GameObject cam;
	private bool fallToRespawn;

	private float lastMoveHorizontal;
	private float lastMoveVertical;
	private GameObject respawnPlane;
	private Vector3 spawnPos;
	private Image fadeWhitePanel;

	private float stepSoundInc;
	private bool stepSoundPan;

	// статистика
	private int jumps;
	private int falls;
	private float airTimeCounter;
	private float playTimeCounter;
	private int totalPlayTime;
	private int totalAirTime;

	// подгрузить параметры настроек
	void Start () 
	{
		cam = GameObject.FindGameObjectWithTag ("MainCamera");
		respawnPlane = GameObject.FindGameObjectWithTag ("Respawn");
		// spawnPos is where respawns put the player, and OnCollisionEnter compares against it to
		// skip the landing sound at the start.
		spawnPos = transform.position;
		fadeWhitePanel = GameObject.Find ("FadeWhitePanel").GetComponent<Image>();

		// The totals read at start are kept so that, on finishing, subtracting them gives this
		// run's times.
		totalPlayTime = PlayerPrefs.GetInt ("StatPlayTime", 0);
		totalAirTime = PlayerPrefs.GetInt ("StatAirTime", 0);

		if (PlayerPrefs.GetInt ("FixedJoystick", 0) == 1) { // в настройках включен фиксированный джойстик
			GameObject.Find ("Joystick").GetComponent<SimpleJoystick> ().SnapsToFinger = false;
		} else {
			GameObject.Find ("Joystick").GetComponent<SimpleJoystick> ().HideOnRelease = true;
		}

		AudioListener.volume = PlayerPrefs.GetInt ("Volume", 8) / 10f;

		if (PlayerPrefs.GetInt ("RightControl", 0) == 1) { // правостороннее управление
			RectTransform t = GameObject.Find ("Joystick").GetComponent<RectTransform>();
			// Mirrored layout: the joystick goes to the bottom-right corner, the touchpad and jump
			// button have their x offsets negated and are anchored top-left and bottom-left, and
			// the pause button sits 10 units in from the top-right corner.
			t.anchorMin = Vector2.right;
			t.anchorMax = Vector2.right;
			t.pivot = Vector2.right;
			t.anchoredPosition = Vector2.zero;

			t = GameObject.Find ("Touchpad").GetComponent<RectTransform>();
			Vector2 pos = t.anchoredPosition;
			pos.x = pos.x * -1;
			t.anchorMin = Vector2.up;
			t.anchorMax = Vector2.up;
			t.pivot = Vector2.up;
			t.anchoredPosition = pos;

			t = GameObject.Find ("JumpButton").GetComponent<RectTransform>();
			pos = t.anchoredPosition;
			pos.x = pos.x * -1;
			t.anchorMin = Vector2.zero;
			t.anchorMax = Vector2.zero;
			t.pivot = Vector2.zero;
			t.anchoredPosition = pos;

			t = GameObject.Find ("PauseBtn").GetComponent<RectTransform>();
			t.anchorMin = Vector2.one;
			t.anchorMax = Vector2.one;
			t.pivot = Vector2.one;
			t.anchoredPosition = new Vector2 (-10, -10);
		}
	}

	// выбор действия: или передвижение или падение на спавн
	void FixedUpdate () 
	{
		if (!fallToRespawn) {
			Movement ();
		} else {
			TransferToSpawn ();
		}
	}

	// перенос на спаван с эффектом белой панели
	void TransferToSpawn()
	{
		// Alpha rises by 0.05 per fixed step, about twenty steps to full white; the player is
		// moved while the screen is fully white, then alpha falls back the same way.
		if (fadeWhitePanel.enabled) {
			if (fadeIn) {
				fadeWhitePanel.color = new Color (255, 255, 255, fadeWhitePanel.color.a + 0.05f);
				if (fadeWhitePanel.color.a >= 1.0f) {
					transform.position = spawnPos;
					cam.transform.eulerAngles = Vector3.zero;
					fadeIn = false;
					falls++;
					PlayerPrefs.SetInt ("StatFalls", PlayerPrefs.GetInt ("StatFalls", 0) + 1);
					PlayerPrefs.Save ();
				}
			} else {
				fadeWhitePanel.color = new Color (255, 255, 255, fadeWhitePanel.color.a - 0.05f);
				if (fadeWhitePanel.color.a <= 0.0f) {
					fallToRespawn = false;
					fadeWhitePanel.enabled = false;
					// Physics was frozen in Fall and comes back only after the fade has cleared.
					GetComponent<Rigidbody> ().isKinematic = false;
				}
			}
		}
	}

	void Movement()
	{
		float moveHorizontal = CnInputManager.GetAxis("Horizontal");
		float moveVertical = CnInputManager.GetAxis ("Vertical");

		// Only forward input is doubled: 0.5 becomes 1.0, while backward stays as it is.
		if (moveVertical > 0) { // компенсация недостатка скорости по диагонали
			moveVertical *= 2; 
		}

		bool jump = CnInputManager.GetButton ("Jump");

		if (!inAir) {
			if (jump) {
				// inAir is set at once, so holding the button adds no more force until
				// OnCollisionStay lands the player again.
				inAir = true;
				GetComponent<Rigidbody> ().AddForce (new Vector3 (0, jumpBoost * 100, 0));
				jumps++;
				PlayerPrefs.SetInt ("StatJumps", PlayerPrefs.GetInt ("StatJumps", 0) + 1);
				PlayerPrefs.Save ();
			}
		}

		// предусмотрено торможение в полете (подтормаживание при нажатии сторон противоположных последнему направлению), отсутствующее внизу...
		if (inAir) {
			if (moveHorizontal == 0 && lastMoveHorizontal > 0) {
				moveHorizontal = lastMoveHorizontal - Time.deltaTime * draftSpeed;
				if (moveHorizontal < 0) {
					moveHorizontal = 0;
				}
			} else if (moveHorizontal == 0 && lastMoveHorizontal < 0) {
				moveHorizontal = lastMoveHorizontal + Time.deltaTime * draftSpeed;
				if (moveHorizontal > 0) {
					moveHorizontal = 0;
				}
			} else if (moveHorizontal > 0 && lastMoveHorizontal < 0) {
				moveHorizontal = lastMoveHorizontal + Time.deltaTime * draftSpeed;
			} else if (moveHorizontal < 0 && lastMoveHorizontal > 0) {
				moveHorizontal = lastMoveHorizontal - Time.deltaTime * draftSpeed;
			}

			// Releasing forward in the air decays ten times slower than other directions: with
			// draftSpeed 5 and a 0.02 step, a forward value of 2 drops only to 1.99, while a
			// sideways value of 1 drops to 0.9.
			if (moveVertical == 0 && Mathf.Abs(lastMoveVertical) > 0) {
				if (lastMoveVertical > 0) {
					moveVertical = lastMoveVertical - Time.deltaTime * (draftSpeed / 10);
					if (moveVertical < 0) {
						moveVertical = 0;
					}
				} else if (lastMoveVertical < 0) {
					moveVertical = lastMoveVertical + Time.deltaTime * draftSpeed;
					if (moveVertical > 0) {
						moveVertical = 0;
					}
				}
			} else if (moveVertical > 0 && lastMoveVertical < 0) {
				moveVertical = lastMoveVertical + Time.deltaTime * draftSpeed;
			} else if (moveVertical < 0 && lastMoveVertical > 0) {
				moveVertical = lastMoveVertical - Time.deltaTime * draftSpeed;
			} else if (moveVertical > 0 && lastMoveVertical > 0) {
				if (moveVertical > lastMoveVertical) {
					moveVertical = lastMoveVertical + Time.deltaTime * draftSpeed;
				} else if (moveVertical < lastMoveVertical) {
					moveVertical = lastMoveVertical - Time.deltaTime * draftSpeed;
				}
			} else if (moveVertical < 0 && lastMoveVertical < 0) {
				if (moveVertical < lastMoveVertical) {
					moveVertical = lastMoveVertical - Time.deltaTime * draftSpeed;
				} else if (moveVertical > lastMoveVertical) {
					moveVertical = lastMoveVertical + Time.deltaTime * draftSpeed;
				}
			}
		} else {
			// On the ground, held input is used as it is; a released axis decays by draftSpeed
			// times deltaTime times speed and snaps to zero once it would cross zero.
			if (moveHorizontal == 0 && Mathf.Abs(lastMoveHorizontal) > 0) {
				if (lastMoveHorizontal > 0) {
					moveHorizontal = lastMoveHorizontal - draftSpeed * Time.deltaTime * speed;
				} else {
					moveHorizontal = lastMoveHorizontal + draftSpeed * Time.deltaTime * speed;
				}

				if ((lastMoveHorizontal > 0 && moveHorizontal < 0) || (lastMoveHorizontal < 0 && moveHorizontal > 0)) {
					moveHorizontal = 0;
				}
			}

			if (moveVertical == 0 && Mathf.Abs(lastMoveVertical) > 0) {
				if (lastMoveVertical > 0) {
					moveVertical = lastMoveVertical - draftSpeed * Time.deltaTime * speed;
				} else {
					moveVertical = lastMoveVertical + draftSpeed * Time.deltaTime * speed;
				}

				if ((lastMoveVertical > 0 && moveVertical < 0) || (lastMoveVertical < 0 && moveVertical > 0)) {
					moveVertical = 0;
				}
			}
		}

		// The eased values are stored so the next step eases from them and not from raw input.
		lastMoveHorizontal = moveHorizontal;
		lastMoveVertical = moveVertical;

		Vector3 moveDirection = new Vector3 (moveHorizontal, 0, moveVertical);

		// Rotating by the camera makes forward follow the view; zeroing y keeps the downward air
		// tilt of the camera from moving the player vertically.
		moveDirection = cam.transform.rotation * moveDirection;
		moveDirection.y = 0;
		transform.position += moveDirection * Time.deltaTime * speed;


		if (!inAir) {
			// Steps advance by deltaTime times total input: with inputs summing to 2 and a 0.02
			// step, 0.04 per step, so a step sound plays about every ninth step, alternating left
			// and right pan.
			if (stepSoundInc > 0.3) { // звук шагов
				GetComponents<AudioSource> () [0].panStereo = !stepSoundPan ? 0.5f : -0.5f;
				GetComponents<AudioSource> () [0].Play ();
				stepSoundInc = 0;
				stepSoundPan = !stepSoundPan; 
			} else {
				stepSoundInc += Time.deltaTime * (Mathf.Abs(moveVertical) + Mathf.Abs(moveHorizontal));
			}
		}

		// горизонтальный поворот
		if (CnInputManager.GetAxis ("ViewHorizontal") != 0) {
			transform.Rotate (Vector3.up, CnInputManager.GetAxis ("ViewHorizontal") * Time.deltaTime * rotationSpeed);
		}
	}

	void OnCollisionStay(Collision other) // состояние касания с твердой поверхностью вернет способность к прыжку
	{
		if (inAir && other.gameObject.tag == "Cube") {
		    // A normal with y above 0.9 means the contact is on a top face, within about 26
		    // degrees of straight up; touching a side does not give back the jump.
		    if (other.contacts [0].normal.y > 0.9) {
				inAir = false;
			}
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "Respawn") {
			Fall ();
		} else if (other.gameObject.tag == "Cube") {
			if (transform.position != spawnPos) { // не проигрывать звук касания при спавне в начале игры
				GetComponents<AudioSource> () [1].Play ();
			}

			if (other.gameObject.transform.childCount > 0) { // объект финиш
				// The finish only counts when landing on top of the cube.
				if (other.contacts [0].normal.y > 0.9) {
					other.gameObject.transform.GetChild (0).gameObject.GetComponent<AudioSource> ().Play ();
					GameObject.Find ("CanvasController").GetComponent<MenuBtnScript> ().OnFinish ();
					// Disabling the component stops FixedUpdate and LateUpdate, so movement and
					// time counting end here.
					this.enabled = false;
					UpdateTimeStats ();

					// Time stats are flushed first so the last partial second is in the saved
					// total. A finished run's time is the total saved during this session minus the
					// total read at start.
					int lastPlayTime = PlayerPrefs.GetInt ("StatPlayTime", 0) - totalPlayTime;
					int lastAirTime = PlayerPrefs.GetInt ("StatAirTime", 0) - totalAirTime;
					GameObject.Find ("ScoreNumbers").GetComponent<Text> ().text = lastPlayTime + " sec.\n" + lastAirTime + " sec.\n" + jumps;

					// A lower time is better; 0 is treated as no best time yet.
					if (PlayerPrefs.GetInt ("StatBestTime", 0) == 0 || lastPlayTime < PlayerPrefs.GetInt ("StatBestTime")) {
						PlayerPrefs.SetInt ("StatBestTime", lastPlayTime);
					}
					PlayerPrefs.SetInt ("StatLastPlayTime", lastPlayTime);
					PlayerPrefs.SetInt ("StatLastAirTime", lastAirTime);
					PlayerPrefs.SetInt ("StatLastJumps", jumps);
					PlayerPrefs.SetInt ("StatLastFalls", falls);

					PlayerPrefs.Save ();
				}
			}
		}
	}

	void OnCollisionExit(Collision other) // состояние противоположное OnCollisionStay
	{
		if (other.gameObject.tag == "Cube") {
			inAir = true;
			if (transform.position.y > 1) { // выход за пределы ландшафта
				// One of two sounds is chosen by comparing the last vertical and horizontal input.
				GetComponents<AudioSource> () [(lastMoveVertical > lastMoveHorizontal) ? 2 : 3].Play();
			}
		}
	}

	// камера
	void LateUpdate () 
	{
		// Camera pitch rises 13 degrees per second while airborne, up to about 30, and on the
		// ground falls ten times faster, stopping at 0.
		float speedCamera = 13;
		float targetX = cam.transform.eulerAngles.x;

		if (!fallToRespawn) { // наклон камеры вниз в полете и возврат при касании поверхности
			if (inAir) {
				if (targetX < 30) {
					targetX += Time.deltaTime * speedCamera;
				}
			} else {
				if (targetX > 0) {
					targetX -= Time.deltaTime * speedCamera * 10;
				}
				if (targetX < 0) {
					targetX = 0;
				}
			}
		}

		// The camera sits at the player position and takes its yaw from the player, so turning the
		// player turns the view.
		cam.transform.position = transform.position;
		cam.transform.eulerAngles = new Vector3(targetX, transform.rotation.eulerAngles.y, 0);

		// The flag check makes dropping below the plane call Fall once per fall instead of every
		// frame.
		if (!fallToRespawn) {
			if (transform.position.y < respawnPlane.transform.position.y) {
				Fall ();
			}
		}

		UpdateTimeStats ();
	}

	/// <summary>
	/// Time is flushed in whole seconds: when a counter reaches 1, its rounded value goes into the
	/// saved total and 1 is taken off, so 1.013 adds 1 and keeps 0.013 for later.
	/// </summary>
	void UpdateTimeStats()
	{
		playTimeCounter += Time.deltaTime;
		if (inAir) {
			airTimeCounter += Time.deltaTime;
		}

		if (playTimeCounter >= 1) {
			PlayerPrefs.SetInt ("StatPlayTime", PlayerPrefs.GetInt ("StatPlayTime", 0) + Mathf.RoundToInt (playTimeCounter));
			PlayerPrefs.Save ();
			playTimeCounter--;
		}
		if (airTimeCounter >= 1) {
			PlayerPrefs.SetInt ("StatAirTime", PlayerPrefs.GetInt ("StatAirTime", 0) + Mathf.RoundToInt(airTimeCounter));
			PlayerPrefs.Save ();
			airTimeCounter--;
		}
	}

	// начало падения и воздействия белой панели
	void Fall()
	{
		// Clearing the last inputs means the player does not drift after respawning, and making
		// the body kinematic stops physics during the fade.
		inAir = false;
		fallToRespawn = true;
		GetComponent<Rigidbody> ().isKinematic = true;
		fadeWhitePanel.color = new Color (255, 255, 255, 0);
		fadeWhitePanel.enabled = true;
		fadeIn = true;
		lastMoveHorizontal = 0;
		lastMoveVertical = 0;
	}
}
