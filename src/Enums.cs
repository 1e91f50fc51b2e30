using System;

public enum MissionType
{
    MoreThan,
    LessThan
}

/// <summary>
/// Rope constraint.
/// </summary>
[Serializable]
public enum RopeConstraint {
    /// <summary>
    /// Unity serializes enum fields by their integer value, so reordering members changes values
    /// that are already stored.
    /// </summary>
    X_Y,
    Y_Z,
    Z_X,
    None
}

/// <summary>
/// Level music type.
/// </summary>
public enum LevelMusicType {
    Slow, Medium, Fast
}
