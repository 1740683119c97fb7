/// <summary>
/// Chest kinds; Undefined is an empty or collected slot.
/// </summary>
public enum ChestBoxType
{
    Undefined,
    Wooden,
    Silver,
    Golden
}
