/*
 * Resizes a PackedSprite to its starting size times per-axis factors. Start records the original
 * width and height once, and UpdateSprite runs from Start and from either factor setter. For
 * example, width 100 with factor 1.5 becomes 150.
 */
using UnityEngine;

public class ScaleSprite : MonoBehaviour {

    [SerializeField]
    private PackedSprite spriteAsset;

    private float originalWidth;
    private float originalHeight;

    [SerializeField]
    private float xScalingFactor = 1f;
    [SerializeField]
    private float yScalingFactor = 1f;

    public PackedSprite SpriteAsset
    {
        get
        {
            return spriteAsset;
        }
        set
        {
            spriteAsset = value;
        }
    }

    public float XScalingFactor
    {
        get
        {
            return xScalingFactor;
        }
        set
        {
            xScalingFactor = value;
            UpdateSprite();
        }
    }

    public float YScalingFactor
    {
        get
        {
            return yScalingFactor;
        }
        set
        {
            yScalingFactor = value;
            UpdateSprite();
        }
    }
    
    private void Start()
    {
        originalWidth = spriteAsset.width;
        originalHeight = spriteAsset.height;

        UpdateSprite();
    }

    /// <summary>
    /// Before Start the recorded sizes are still zero, so a factor set then shrinks the sprite to
    /// zero size.
    /// </summary>
    public void UpdateSprite()
    {
        if (spriteAsset)
        {
            spriteAsset.SetSize(originalWidth * xScalingFactor, originalHeight * yScalingFactor);
        }
    }
}
