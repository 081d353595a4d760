using System.Collections.Generic;
using System.Linq;

// A farm extension: its bounding region and the cells of it that belong to the farm.
public class IrregularFarmRegion
{
    public readonly FarmRegion bounds;
    public readonly Coordinate2D[] cells;

    public IrregularFarmRegion(FarmRegion bounds, IEnumerable<Coordinate2D> cells)
    {
        this.bounds = bounds;
        this.cells = cells.ToArray();
    }
}
