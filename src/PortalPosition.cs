/// <summary>
/// Where a tower part's portal goes. A stage's probability index is cast to this, so the order
/// matters; Unset is the empty slot.
/// </summary>
public enum PortalPosition
{
    Unset,
    None,
    Left,
    Right,
    Both
}
