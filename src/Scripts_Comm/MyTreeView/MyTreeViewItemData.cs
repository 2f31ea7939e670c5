/// <summary>
/// 树形菜单——菜项数据定义
/// </summary>
public class MyTreeViewItemData
{
    /// <summary>
    /// 菜单父ID
    /// </summary>
    public string ParentId;
    /// <summary>
    /// 树形菜单菜项显示名称
    /// </summary>
    public string Title = string.Empty;
    /// <summary>
    /// 菜单唯一ID
    /// </summary>
    public string Id = string.Empty;

    /// <summary>
    /// 菜单项构造函数
    /// </summary>
    /// <param name="id">唯一标识编号。</param>
    /// <param name="parentId">父标识编号。</param>
    /// <param name="title">菜单标题名。</param>
    public MyTreeViewItemData(string id, string parentId, string title)
    {
        ParentId = parentId;
        Title = title;
        Id = id;
    }
}
