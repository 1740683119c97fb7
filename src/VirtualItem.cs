/// <summary>
/// Kinds of virtual item; only backgrounds are listed.
/// </summary>
public enum VirtualItem
{
    Background
}
