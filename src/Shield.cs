/*
 * Boss shield whose hits carry a colour index. A hit matching the current tint costs one life and
 * re-rolls the colour until life reaches 0, which raises SwitchState; a mismatch spawns an extra
 * pursuer. On contact it ignores rockets physically, explodes planets and kills the hero.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    [SerializeField] private PackedSprite shieldSprite;
    [SerializeField] private SphereCollider cachedCollider;
    [SerializeField] private int life = 3;
    [SerializeField] private AudioClip shieldHitSound;

    [SerializeField] private int colorIndex;
    [SerializeField] private Color[] tintColors;

    void Awake()
    {
#pragma warning disable 0618
        // The collider radius follows half the sprite width, so 20 gives 10.
        cachedCollider.radius = shieldSprite.width / 2f;
#pragma warning restore 0618
    }

    void Start()
    {
        PickRandomColor();
    }

    private void PickRandomColor()
    {
        colorIndex = Random.Range(0, tintColors.Length);
        shieldSprite.SetColor(tintColors[colorIndex]);
        // Tint index 2 plays the "Red" clip; any other index plays "Normal".
        if (colorIndex == 2)
        {
            shieldSprite.PlayAnim("Red");
        }
        else
        {
            shieldSprite.PlayAnim("Normal");
        }
    }

    public void HitShield(int colorID)
    {
        if(colorID == colorIndex)
        {
            life--;
            MonoSingleton<SoundManager>.Instance.Play(shieldHitSound, transform.position, .5f);
            MonoSingleton<EventManager>.Instance.Enqueue("BossRocketHit");
            if (life == 0)
            {
                MonoSingleton<EventManager>.Instance.Enqueue("SwitchState");
            }
            else
            {
                PickRandomColor();
            }
        }
        else
        {
            MonoSingleton<GameController>.Instance.SpawnAIOnlyPursuer();
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("Rocket"))
        {
            // Rockets pass through the shield after the first contact.
            Physics.IgnoreCollision(collider, col.gameObject.collider);
        }

        if (col.gameObject.CompareTag("GamePlanet"))
        {
            col.gameObject.GetComponent<Planet>().Explode(transform.rotation);  
        }

        if (col.gameObject.CompareTag("Astro"))
        {
            MonoSingleton<GameController>.Instance.Hero.Die(Astro.CauseOfDeath.BossRocket);
        }
    }
}
