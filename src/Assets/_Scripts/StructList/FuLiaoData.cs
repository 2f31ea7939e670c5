/*
 * Groups a list of size strings with a list of PColorData entries.
 */
using System.Collections.Generic;


public class FuLiaoData
{
    public string[] Sizes;
    public List<PColorData> PColors;
}
