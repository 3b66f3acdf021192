/*
 * Loads the scene at build index 1 half a second after Start, by calling OpenGameScene through
 * Invoke with its method name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashSceenScript : MonoBehaviour
{
	[SerializeField]
	private float			delay;
	[SerializeField]
	private float			duration;

	Image			img;

	private void Start ()
	{
		img				= GetComponent<Image>();
		Invoke("OpenGameScene", 0.5f);
	}

	private void Update ()
	{

	}

	private void OpenGameScene ()
	{
		SceneManager.LoadScene(1);
	}
}
