using UnityEngine;


/// <summary>
/// CellContents contains the information of each individual cell in a map. PointType is the contents of the cells,
/// showing what kind of points. MoveDirection is the movement direction used between points.
/// </summary>
public struct CellContent
{
    public PointType type;
    public MoveDirection fromCW;
    public MoveDirection toCW;

    /// <summary>
    /// Resets the cell to Empty with both directions Undefined.
    /// </summary>
    public void ClearContent()
    {
        type = PointType.Empty;
        fromCW = MoveDirection.Undefined;
        toCW = MoveDirection.Undefined;
    }

    public override string ToString()
    {
        return "[Type = " + type + ", directions = { from: " + fromCW + ", to: " + toCW + " }]";
    }
}
