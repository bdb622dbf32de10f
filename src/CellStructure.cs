using Blocks;

/// <summary>
/// One cell of the field (GameManager.FieldArr). A floor hole has no cell at all: its entry stays null.
/// </summary>
public class CellStructure
{
    public BlockPart Part; //the cube standing in this cell, null when the cell is empty

    public BlockPart GetCell()
    {
        return Part;
    }
}
