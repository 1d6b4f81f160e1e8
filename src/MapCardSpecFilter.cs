/// <summary>
/// A test on one card spec, returning true when the spec passes.
/// </summary>
public delegate bool MapCardSpecFilter(MapCardSpec cardSpec);
