/// <summary>
/// A name and value pair, both held as plain strings.
/// </summary>
public class PuzzleClashConstantsData
{
    public string ConstantName;
    public string ConstantValue;
}
