/*
 * Stores a row and column pair for a button position. A comparer treats two positions as equal
 * when both values match, for use in hash sets or dictionaries.
 */
using System.Collections;
using System.Collections.Generic;

public class SelectBtnPos
{
    public int Row;
    public int Col;
    
    public SelectBtnPos(int row, int col)
    {
        this.Row = row;
        this.Col = col;
    }
    public SelectBtnPos() { }

    public override string ToString()
    {
        return string.Format("Row:{0} Col:{1}", this.Row, this.Col);
    }
}
class SelectBtnPosComparer : IEqualityComparer<SelectBtnPos>
{
    public bool Equals(SelectBtnPos b1, SelectBtnPos b2)
    {
        // Two nulls count as equal; a null never equals a position.
        if (b2 == null && b1 == null)
        {
            return true;
        }
        else if (b1 == null || b2 == null)
        {
            return false;
        }
        if (b1.Row == b2.Row && b1.Col == b2.Col)
        {
            return true;
        }
        return false;
    }
    public int GetHashCode(SelectBtnPos bx)
    {
        // XOR makes mirrored pairs collide, e.g. (1,2) and (2,1) both hash to 3; Equals still
        // tells them apart.
        return (bx.Row ^ bx.Col).GetHashCode();
    }
    public static SelectBtnPosComparer Comp = new SelectBtnPosComparer();
}
