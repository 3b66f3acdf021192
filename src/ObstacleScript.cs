/*
 * Moves an obstacle sideways toward the middle of the screen and reports it to GameManager when it
 * hits a car. Start picks its direction from the side it spawned on, may give it a random color,
 * and subscribes to GameManager.GameEnd, which OnDestroy removes. Motion waits until delay seconds
 * have passed. While the obstacle is off screen, PointerLogic shows a UI arrow at the screen edge
 * that grows more opaque as the obstacle nears. The pointer appears at most once per obstacle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObstacleScript : MonoBehaviour
{
    public enum ColorEnum
    {
        NONE,
        BLUE,
        GREEN
    }

    /// <summary>
    /// Set at random in Start when gm.useColors is on; a car of the same color passes through.
    /// </summary>
    public ColorEnum color;

    public float speed = 1.0f;
    public float value = 1.0f;
    public GameManager gm;
    public GameObject particle;
    [SerializeField] private List<AudioClip> audioList;
    public float delay;
    [HideInInspector]
    public SpriteRenderer graphic;
    public GameObject pointer;
    [HideInInspector]
    public GameObject pointerInstance;
    public bool rightSide;
    private bool delayBool;
    private SpriteRenderer sr;
    private Canvas canvasRef;
    private float timeSinceSpawn;
    private Vector2 direction;
    private bool hadPointer;
    private TutorialManager tm;
    private Vector3 startingPos;
    private float startingDist;


    void Start()
    {
        startingPos = this.gameObject.transform.position;
        GameManager.GameEnd += GameEnd;

        rightSide = transform.position.x > 0;

        tm = TutorialManager.instance;
        sr = GetComponentInChildren<SpriteRenderer>();
        gm = GameManager.instance;

        if (gm.useColors)
        {
            // The int Random.Range excludes 3, so this yields BLUE or GREEN, never NONE.
            color = (ColorEnum)UnityEngine.Random.Range(1, 3);

            switch (color)
            {
                case ColorEnum.NONE:

                    break;
                case ColorEnum.BLUE:
                    sr.color = Color.blue;
                    break;
                case ColorEnum.GREEN:
                    sr.color = Color.green;
                    break;
                default:
                    break;
            }
        }
        // Spawned right of x = 0 it moves left, otherwise right; x exactly 0 moves right.
        direction = transform.position.x > 0 ? Vector2.left : Vector2.right;
        Invoke("FinishDelay", delay);
        // If several children are tagged Graphic, the last one wins.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).CompareTag("Graphic"))
            {
                graphic = transform.GetChild(i).GetComponent<SpriteRenderer>();
            }
        }

   
        TutorialManager.instance.DroneTutorial();
    }



    void FinishDelay()
    {
        delayBool = true;
    }

    void Update()
    {
        if (gm.GameRunning && delayBool)
        {
            transform.Translate(direction * Time.deltaTime * speed);
        }
        PointerLogic();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only Car-tagged objects with a VehicleScript count. An active shield absorbs the hit
        // entirely.
        if (collision.CompareTag("Car") && collision.GetComponent<VehicleScript>())
        {

            UiManager.instance.DebugMsg("Collision Detected");
            if (PowerUpManager.instance.shieldActive)
            {

                return;
            }
            if (gm.useColors)
            {

                if (collision.GetComponent<VehicleScript>().colorEnum != color)
                {
                    // In color mode only mismatched colors collide, and no explosion is spawned
                    // here.
                    gm.CollisionDetected(this.gameObject, collision.gameObject);
                    
              
                }
                else if((collision.GetComponent<VehicleScript>().colorEnum == color))
                {
                }
            }
            else
            {
                GameObject go = Instantiate(gm.collisionExplosionGo);
                // The explosion sits midway between car and obstacle and is removed after 2
                // seconds.
                go.transform.position = (collision.gameObject.transform.position + this.gameObject.transform.position) / 2f;
                Destroy(go, 2f);
                gm.CollisionDetected(this.gameObject, collision.gameObject);

            }

            
        }
    }

    /// <summary>
    /// Runs every frame until the pointer has been shown and removed once. The right screen edge is
    /// taken as twice the UI canvas's anchored x.
    /// </summary>
    void PointerLogic()
	{
        if (hadPointer)
            return;

        if (!canvasRef)
        {

            canvasRef = FindObjectOfType<UiManager>().GetComponent<Canvas>();
        }

        if ((Camera.main.WorldToScreenPoint(this.gameObject.transform.position).x <= 0 || Camera.main.WorldToScreenPoint(this.gameObject.transform.position).x >= canvasRef.GetComponent<RectTransform>().anchoredPosition.x * 2) && gm.GameRunning)
        {
            timeSinceSpawn += Time.deltaTime;
            if (!pointerInstance && !hadPointer)
            {
                pointerInstance = Instantiate(pointer, canvasRef.transform);
                // Measured once, when the pointer is created and before it is moved to the edge;
                // this is the base for the fade.
                startingDist = Vector3.Distance(Camera.main.ScreenToWorldPoint(pointerInstance.GetComponent<RectTransform>().position), this.gameObject.transform.position);
            }


            RectTransform rect = pointerInstance.GetComponent<RectTransform>();

            rect.position = Camera.main.WorldToScreenPoint(new Vector3(0, this.gameObject.transform.position.y, 0));

            Vector3 pos = rect.position;

            // The arrow sits 75 px inside the edge the obstacle comes from and is mirrored when it
            // comes from the left.
            pos.x = direction == Vector2.left ? canvasRef.GetComponent<RectTransform>().anchoredPosition.x * 2 - 75f : 75f;
            if(direction == Vector2.right)
            {
                rect.localScale = new Vector3(-1, 1, 1);
            }

            rect.position = pos;

            Image image = pointerInstance.GetComponentInChildren<Image>();
            Color tempColor = image.color;

            float dist = Vector3.Distance(Camera.main.ScreenToWorldPoint(rect.position), this.gameObject.transform.position);
           
            // Opacity is the share of the starting distance already closed, e.g. start 10, now 4:
            // alpha 0.6.
            tempColor.a = (startingDist - dist) / startingDist;

            image.color = tempColor;

        }
        else
        {


            // Once back on screen, or once the run stops, the pointer is removed and hadPointer
            // keeps it from returning.
            if (pointerInstance)
            {
                PlayMainSound();
                hadPointer = true;
                Destroy(pointerInstance);
            }






        }
    }

    /// <summary>
    /// Unsubscribing stops GameEnd from calling into a destroyed obstacle; the pointer must not
    /// outlive it.
    /// </summary>
    void OnDestroy()
    {
        GameManager.GameEnd -= GameEnd;

        if (pointerInstance)
        {
            Destroy(pointerInstance);
        }


    }

    void GameEnd()
    {
        // The end animation plays only if the run is still marked running when the event fires.
        if (gm.GameRunning)
        {
            Animator anim = GetComponent<Animator>();

            if (anim)
            {
                anim.SetTrigger("GameEnd");
            }
        }


    }

    void PlayMainSound()
    {
    }
}
