/*
 * Holds small data types for grid path search: path segments tagged with a GRID_TYPE, A* nodes
 * with G, H and F costs and a parent link, and start/end position pairs. Their comparers delegate
 * to SelectBtnPosComparer, so nodes and segments can serve as keys in hash sets and dictionaries
 * by grid position alone. Also adds a typed XML attribute reader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Globalization;

public class PathSegment
{
    public List<SelectBtnPos> PathList;
    public GRID_TYPE Type;

    public PathSegment(GRID_TYPE type, List<SelectBtnPos> pathList)
    {
        this.Type = type;
        this.PathList = pathList;
    }
}

public class AStarNode
{
    public SelectBtnPos pos;
    public float G;
    public float H;
    public float F;
    public AStarNode parent;
}

public class AStarPathSeg
{
    public SelectBtnPos Start;
    public SelectBtnPos End;

    public AStarPathSeg(SelectBtnPos start, SelectBtnPos end)
    {
        this.Start = start;
        this.End = end;
    }
}

/// <summary>
/// Two nodes are equal when their positions are, whatever their costs or parent, so a set lookup
/// finds the node already made for a cell.
/// </summary>
internal class AStarNodeComparer : IEqualityComparer<AStarNode>
{
    public bool Equals(AStarNode b1, AStarNode b2)
    {
        return SelectBtnPosComparer.Comp.Equals(b1.pos, b2.pos);
    }

    public int GetHashCode(AStarNode bx)
    {
        return SelectBtnPosComparer.Comp.GetHashCode(bx.pos);
    }

    public static AStarNodeComparer Comp = new AStarNodeComparer();
}

/// <summary>
/// Equality depends on direction: (A, B) and (B, A) differ, although the XOR hash puts both in the
/// same bucket.
/// </summary>
internal class AStarPathSegComparer : IEqualityComparer<AStarPathSeg>
{
    public bool Equals(AStarPathSeg b1, AStarPathSeg b2)
    {
        return SelectBtnPosComparer.Comp.Equals(b1.Start, b2.Start) && SelectBtnPosComparer.Comp.Equals(b1.End, b2.End);
    }

    public int GetHashCode(AStarPathSeg bx)
    {
        return (bx.Start.GetHashCode() ^ bx.End.GetHashCode()).GetHashCode();
    }

    public static AStarPathSegComparer Comp = new AStarPathSegComparer();
}

public static class XmlExtensions
{
    /// <summary>
    /// Returns defaultValue for a null element or a missing attribute. Enums go through ToEnum, and
    /// bool also accepts "1" and "0" in any case; other types use the invariant culture, so "1.5"
    /// reads as 1.5 on any device locale. A value that cannot be converted throws.
    /// </summary>
    public static T GetAttributeAs<T>(this System.Xml.Linq.XElement element, string name, T defaultValue) where T : IConvertible
    {
        if (element == null)
            return defaultValue;

        var attribute = element.Attribute(System.Xml.Linq.XName.Get(name));
        if (attribute == null)
            return defaultValue;

        var value = attribute.Value;

        if (typeof(T).IsEnum)
            return value.ToEnum<T>();

        if (typeof(T) == typeof(bool))
        {
            if (value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase))
                value = bool.TrueString;
            else if (value == "0" || string.Equals(value, "false", System.StringComparison.OrdinalIgnoreCase))
                value = bool.FalseString;
        }

        return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
}
