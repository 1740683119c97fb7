/// <summary>
/// A slot's life: Empty, a chest waiting (Locked), its timer running, ready to collect, collected.
/// Empty and Received slots are free.
/// </summary>
public enum ChestBoxStatus
{
    Empty,
    Locked,
    Unlocking,
    Unlocked,
    Received
}
