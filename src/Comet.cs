/*
 * Spawns a comet at a random point well off screen and holds it there until StartComet, then sends
 * it across the play plane toward the hero. Before launch, Update maps the stored screen positions
 * back through the game camera every frame, so the comet stays at the same screen spot as the
 * camera moves and its direction follows a jittered aim point near the hero. After launch, Update
 * moves the comet, plays its sound once, removes it from the game controller and schedules its
 * destruction seven seconds later.
 */
using UnityEngine;

public class Comet : MonoBehaviour {

    [SerializeField] TrailRenderer trail;
    Vector3 direction;
    Vector3 directionWorld;
    Vector3 playerPos;
    Vector3 screenPos;
    Vector3 playerWorld;
    float kOutsideBounds = 500;
    float distance;
    bool isStarted;
    [SerializeField] AudioClip cometSound;
    bool hasPlayedSound = false;

    void Start()
    {
        RandomPosition();
        distance = 1000;
        // Integer Random.Range leaves out the upper bound, so the jitter runs from -60 to 59
        // pixels and is added equally to x and y.
        int variance = Random.Range(-60, 60);
        playerPos = GameController.Instance.GameCamera.WorldToScreenPoint(GameController.Instance.Hero.transform.position) + new Vector3(variance, variance, 0);
        playerWorld = GameController.Instance.Hero.transform.position;
        playerWorld.y = 0; 
        direction = (playerPos - screenPos).normalized;
        // The first Update before launch recomputes directionWorld from world positions, replacing
        // this value.
        directionWorld = (GameController.Instance.Hero.transform.position - GameController.Instance.GameCamera.ScreenToWorldPoint(direction));
        directionWorld.y = 0;
        isStarted = false;
        trail.enabled = false;
    }

    void RandomPosition()
    {
        bool problemPosition = true;
        // Rejection sampling: candidates come from a box reaching 1000 px past every screen edge,
        // and one is kept only if it lies more than 500 px beyond a side edge while inside the
        // screen's vertical span, or more than 500 px beyond the top or bottom while inside its
        // horizontal span. On a 1920x1080 screen, (-700, 400) is kept, while the corner point
        // (-700, -700) is rejected.
        while (problemPosition)
        {
            screenPos = new Vector3(Random.Range(-kOutsideBounds * 2, Screen.width + kOutsideBounds * 2),
                Random.Range(-kOutsideBounds * 2, Screen.height + kOutsideBounds * 2), 0);

            if (((screenPos.x < -kOutsideBounds) || (screenPos.x > Screen.width + kOutsideBounds)) && ((screenPos.y >= 0) && (screenPos.y <= Screen.height)) || ((screenPos.y < -kOutsideBounds) || (screenPos.y > Screen.height + kOutsideBounds)) && ((screenPos.x >= 0) && (screenPos.x <= Screen.width)))
            {
                problemPosition = false;
                Vector3 worldPos = GameController.Instance.GameCamera.ScreenToWorldPoint(screenPos);
                transform.position = worldPos;
            }
        }
    }

    void Update()
    {
        if (isStarted)
        {
            // The target is directionWorld scaled by 1000, so the gap to it is about 1000 times
            // directionWorld's length, and each frame covers deltaTime/1000 of that gap, giving a
            // speed of roughly |directionWorld| units per second.
            Vector3 center = Vector3.Lerp(this.transform.position, directionWorld * distance, Time.deltaTime / distance);
            center.y = 0;
            transform.position = center;
            if (!hasPlayedSound)
            {
                SoundManager.Instance.Play(cometSound, 1f);
                hasPlayedSound = true;
            }
            // Removes the comet from the game controller and schedules its removal 7 seconds out,
            // which gives it time to travel.
            GameController.Instance.RemoveComet(this);
            Destroy(this.gameObject, 7);
        }
        else
        {
            // Projects the fixed screen spawn point and aim point onto the y = 0 plane, so both
            // follow the camera until launch.
            Vector3 worldPos = GameController.Instance.GameCamera.ScreenToWorldPoint(screenPos);
            worldPos.y = 0; 
            transform.position = worldPos;
            playerWorld = GameController.Instance.GameCamera.ScreenToWorldPoint(playerPos);
            playerWorld.y = 0; 
            directionWorld = (playerWorld - worldPos);
        }
    }

    public void StartComet()
    {
        // The trail is switched on only here, so nothing streaks while the comet is being
        // repositioned before launch.
        trail.enabled = true; 
        isStarted = true;
        EventManager.Instance.Enqueue("CometSpawned", new object[0]);
    }
} 
