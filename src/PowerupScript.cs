/*
 * Controls a single pickup object. Start sets its lifetime from the current level duration of its
 * type, or from GameManager's zone time for NextZone. It also starts a radial countdown image on
 * the UI and schedules its own destruction. On a trigger it plays the pickup sound on a separate
 * object that outlives it. Only a Car-tagged collider with a VehicleScript collects it: the pickup
 * counts and saves, hands off to PowerUpManager or GameManager by type, and destroys itself.
 * OnDestroy removes the countdown image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Audio;

public class PowerupScript : MonoBehaviour
{
	public Powerup powerupType;

	public GameObject textPrefab;

	private float timeAlive;

	[SerializeField]
	private Sprite timerSpriteSource;

	[SerializeField]
	private	AudioClip	pickupSound;

	[SerializeField]
	private AudioMixerGroup fxMixer;

	[SerializeField]
	private GameObject	floatingNumberPrefab;

	public	float	liveTime;

	private int randomInt;

	public 	int coinValue	= 1;

	private GameObject		textInstance;

	private Image timerSprite;

	private GameObject timerGo;

	private PowerUpManager	pm;

	public AudioSource aud;

	/// <summary>
	/// Enum order does not match the ids used for lookups: shield is 1, spare tire 2, multiplier 3, coin 4.
	/// </summary>
	public enum Powerup {
		SHIELD,
		SPARETIRE,
		SCOREMULTIPLIER2X,
		COIN1X,
		NextZone
	}

	void Start ()
	{
		aud		= GetComponent<AudioSource>();
		pm		= PowerUpManager.instance;

		switch (powerupType)
		{
			case Powerup.SHIELD:
				timeAlive = pm.GetDurationById(1);
				break;
			case Powerup.SPARETIRE:
				timeAlive	= pm.GetDurationById(2);
				break;
			case Powerup.SCOREMULTIPLIER2X:
				timeAlive	= pm.GetDurationById(3);
				// On ints, Random.Range(1, 3) yields 1 or 2.
				randomInt	= Random.Range(1, 3);
				break;
			case Powerup.COIN1X:
				timeAlive	= pm.GetDurationById(4);

				break;
			case Powerup.NextZone:
				timeAlive	= GameManager.instance.zonePowerupInGameTime;
				// Hands this object to the tutorial when the zone pickup appears.
				TutorialManager.instance.NextZoneTutorial(gameObject);
				break;
			default:
				break;
		}

		StartCoroutine(StartTimer());
		// The object is destroyed after its level duration; a timeAlive of 0 removes it right away.
		Destroy(gameObject, timeAlive);
	}

	public IEnumerator StartTimer ()
	{
		timerGo					= new GameObject();
		// Set under UiManager's object and added to GameManager's garbage list. The image is
		// placed once at the spawn point's screen position and does not follow the pickup.
		timerGo.transform.SetParent(UiManager.instance.transform, false);
		GameManager.instance.garbageList.Add(timerGo);
		timerGo.name			= "timerGoForpowerup";
		timerGo.AddComponent<RectTransform>();

		var timerImage			= timerGo.AddComponent<Image>();
		timerImage.sprite		= timerSpriteSource;
		timerImage.type			= Image.Type.Filled;
		timerImage.fillMethod	= Image.FillMethod.Radial360;
		timerImage.fillOrigin	= (int)(Image.Origin360.Top);
		timerImage.fillAmount	= 1;
		timerImage.fillClockwise = true;
		timerGo.GetComponent<RectTransform>().position	= Camera.main.WorldToScreenPoint(gameObject.transform.position);

		float t = 0f;
		// A timeAlive of 0 skips the loop, so the fill never divides by zero. Otherwise, timeAlive
		// 4 at t = 1 gives a fill of 0.75.
		while (t < (timeAlive))
		{
			timerImage.fillAmount	= (timeAlive - t) / timeAlive;
			yield return null;
			t += Time.deltaTime;
		}
	}

	private void OnTriggerEnter2D (Collider2D collision)
	{
		// The sound plays for any collider that enters, before the car check below.
		if (pickupSound != null)
		{
            GameObject go				= new GameObject();
            go.name						= "poweruppickupSound";
            go.AddComponent<AudioSource>();
            AudioSource aud				= go.GetComponent<AudioSource>();
			aud.clip					= pickupSound;
            aud.outputAudioMixerGroup	= fxMixer;
			aud.Play();

            if (powerupType == Powerup.COIN1X)
            {
                aud.volume = .3f;
            }

			DestroySelf	ds				= go.AddComponent<DestroySelf>();
			// The sound object removes itself after the clip length, since this pickup may already
			// be destroyed.
			ds.DestroySelfDelay( pickupSound.length );
		}

		if (collision.CompareTag("Car") && collision.GetComponent<VehicleScript>())
		{
			PlayerScript.instance.playerData.powerupsCollected++;
			// Saves on every pickup, before the type-specific effects run.
			PlayerScript.instance.SaveLocalGameData();

			switch (powerupType)
			{
				case Powerup.SHIELD:
					PowerUpManager.instance.CarShielding(true);
					break;
				case Powerup.SPARETIRE:
					PowerUpManager.instance.AddSpareTire();
					break;
				case Powerup.SCOREMULTIPLIER2X:
					PowerUpManager.instance.ActivateScoreMultiplier();
					break;
				case Powerup.COIN1X:
					PowerUpManager.instance.AddCoins(coinValue);
					PlayerScript.instance.playerData.totalCoinsCollected += coinValue;
					Debug.Log("Coin Collected");
					SpawnValueText();
					break;
				case Powerup.NextZone:
					GameManager.instance.NextDifficulty(collision.gameObject);
					break;
				default:
					break;
			}
			GameManager.instance.currentRun.collectedPowerups++;
			// Destroying the pickup triggers OnDestroy, which removes the countdown image.
			Destroy(gameObject);
		}
	}

	private void SpawnValueText ()
	{
		if (floatingNumberPrefab)
		{
			GameObject fn						= Instantiate(floatingNumberPrefab, GetCanvasTransform());
			// As the first sibling it draws behind the canvas's other children.
			fn.transform.SetAsFirstSibling();
			fn.GetComponent<RectTransform>().position	= Camera.main.WorldToScreenPoint(gameObject.transform.position);
			fn.GetComponent<RectTransform>().localScale	= Vector3.one;
			fn.GetComponentInChildren<Text>().text		= coinValue.ToString();
			fn.GetComponentInChildren<Text>().color		= Color.yellow;
			// Lives for the length of the clip playing on layer 0.
			Destroy(fn, fn.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);
		}
	}

	/// <summary>
	/// Returns the last Canvas tagged "Canvas", or null when none exists. A null parent puts the
	/// number at the scene root.
	/// </summary>
	private Transform GetCanvasTransform()
	{
		Transform foundTransform = null;

		foreach (Canvas c in FindObjectsOfType<Canvas>() )
		{
			if (c.CompareTag("Canvas"))
			{
				foundTransform	= c.transform;
			}
		}

		if (!foundTransform)
		{
			Debug.Log("Didnt find main Canvas");
		}

		return foundTransform;
	}

	private void OnDestroy ()
	{
		if (timerGo)
		{
			Destroy(timerGo);
		}

		StopAllCoroutines();

		if (textInstance)
		{
			Destroy(textInstance);
		}
	}
}
