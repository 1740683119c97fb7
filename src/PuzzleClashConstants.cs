/// <summary>
/// Five named keys, numbered 0 to 4 in declaration order.
/// </summary>
public enum PuzzleClashConstants
{
    Google_Update_Version,
    MultiPlayerImages_Slotno,
    NoOfMultiplayerImages,
    NativeShareBannerFlag,
    Discovery_Category_Update
}
