using System.Collections.Generic;

/// <summary>
/// 单个格子的参数
/// </summary>
public class TileXmlData
{
    /// <summary>
    /// 属性KEY
    /// </summary>
    public Dictionary<string, string> Property = new Dictionary<string, string>();



}
