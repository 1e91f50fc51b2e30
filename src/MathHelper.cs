/*
 * Holds float constants for pi, half pi and two pi, plus a squared distance between two 2D points.
 */
using UnityEngine;

public static class MathHelper
{
    #region Public Constants
    public const float Pi = 3.1415927f;
    public const float HalfPi = 1.5707964f;
    public const float TwoPi = 6.2831855f;
    #endregion Public Constants

    #region Public Methods
    /// <summary>
    /// Skips the square root, which is enough for comparing distances; for example, (0,0) and (3,4)
    /// give 25.
    /// </summary>
    public static float Vector2DistanceSquared(Vector2 value1, Vector2 value2)
    {
        float deltaX = value1.x - value2.x;
        float deltaY = value1.y - value2.y;
        return deltaX * deltaX + deltaY * deltaY;
    }
    #endregion Public Methods
}
