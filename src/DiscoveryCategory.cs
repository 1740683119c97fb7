/// <summary>
/// One row of the discovery category table (or one image of a category: CategoryId with PhotoId).
/// CategoryUpdateDate ("yyyy-MM-dd HH:mm:ss") is when the category's content last changed.
/// </summary>
public class DiscoveryCategory
{
    public string CategoryId;
    public string CategoryName;
    public string PhotoId;
    public string CategoryType;
    public string CategoryUpdateDate;
}
