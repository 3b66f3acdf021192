/*
 * Switches one AudioSource between the main theme and the lose screen clip in response to
 * GameManager's static start and end events.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    [SerializeField] AudioClip mainTheme;
    [SerializeField] AudioClip nightClub;
    [SerializeField] AudioClip loseScreenClip;

    AudioSource audios;
    // Start is called before the first frame update
    void Start()
    {
        audios = GetComponent<AudioSource>();
        PlayMainMenu();
        GameManager.GameStart += RetryMusic;
        GameManager.GameEnd += LoseScreenMusic;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static events from calling into a destroyed instance.
        GameManager.GameStart -= RetryMusic;
        GameManager.GameEnd -= LoseScreenMusic;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayMainMenu()
    {
        audios.clip = mainTheme;
        audios.Play();
    }
    public void RetryMusic()
    {
        // Clips are compared by name so a track already playing is not restarted, and the main
        // theme comes back only when the UI is not in the Game state.
        if (UiManager.instance.currentUI != UiManager.UIState.Game && audios.clip.name != mainTheme.name)
        {
            audios.clip = mainTheme;
            audios.Play();
        }
    }
    public void LoseScreenMusic()
    {
        if (audios.clip.name != loseScreenClip.name)
        {
            audios.clip = loseScreenClip;
            audios.Play();
        }
    }
}
