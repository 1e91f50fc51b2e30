using UnityEngine;

/// <summary>
/// Planets used for collision purposes. Does not have a renderer.
/// </summary>
public class PlanetCollider : Planet
{
    /// <summary>
    /// The collider size.
    /// </summary>
    [SerializeField]
    private float colliderSize;

    /// <summary>
    /// Sets the radius.
    /// </summary>
    protected override void SetRadius()
    {
        // colliderSize is a fraction of the sprite width. Child offsets are scaled by the same
        // factor as the sprite so they stay aligned.
        Radius = cachedPackedSprite.width * colliderSize;
        foreach(Transform child in transform)
        {
            child.localPosition *= scalingFactor;
        }
    }
}
