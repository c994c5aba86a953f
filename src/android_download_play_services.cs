public static class Curr { public const int hard = 0, soft = 1; }

internal delegate void Procedure();

/// <summary>
/// Single letters are used as they stand.
/// </summary>
public static class Scat { public const int a = 0, u = 1, i = 2, l = 3, s = 4; }

public enum aCategories { unClaimed, claimed, online };
