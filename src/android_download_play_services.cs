public enum Curr { hard, soft };

internal delegate void Procedure();

/// <summary>
/// Single letters are used as they stand.
/// </summary>
public enum Scat { a, u, i, l, s };

public enum aCategories { unClaimed, claimed, online };
