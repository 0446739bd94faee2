/// <summary>
/// What a car's model shows: nothing special, or the flip after a hit.
/// </summary>
public enum XcarAniState
{
    Empty,
    XcarTurnOVer,
}
