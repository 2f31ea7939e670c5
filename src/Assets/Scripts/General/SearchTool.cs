using System.Collections.Generic;

/// <summary>
/// 列表查找
/// </summary>
public static class SearchTool
{
    /// <summary>
    /// 按ToString()(即Id)查找, 找不到返回默认值
    /// </summary>
    public static T SearchData<T>(List<T> list, string key)
    {
        if (list != null)
        {
            foreach (T item in list)
            {
                if (item != null && item.ToString() == key)
                {
                    return item;
                }
            }
        }
        return default(T);
    }
}
