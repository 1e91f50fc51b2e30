using UnityEngine;

/// <summary>
/// The planet debris type. (Normal, produces debris upon destruction)
/// </summary>
public class PlanetDebris : Planet
{
    /// <summary>
    /// The debris prefabs.
    /// </summary>
    [SerializeField]
    private Debris[] debrisPrefab;

    /// <summary>
    /// Explode the planet.
    /// </summary>
    public override void Explode(Quaternion explosionRot)
    {
        base.Explode(explosionRot);
        LaunchDebris();
    }

    /// <summary>
    /// Launchs the debris.
    /// </summary>
    private void LaunchDebris()
    {
        // Spawns 2 or 3 pieces, since the integer Random.Range excludes its upper bound. Each
        // piece is a random prefab from the array, which must not be empty.
        int debrisCount = Random.Range(2, 4);
        for(int i = 0; i < debrisCount; i++)
        {
            Debris debris = Instantiate(debrisPrefab[Random.Range(0, debrisPrefab.Length)], transform.position, Quaternion.identity) as Debris;
            // Debris is reparented to the universe so it survives after the planet is hidden.
            debris.transform.parent = GameController.Instance.Universe.transform;
        }
    }
}
