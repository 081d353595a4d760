namespace Builder
{
    // Blocks farm cells that no placed item occupies (e.g. poos): AbstractBuilderManager asks every
    // registered provider about each cell of a footprint.
    public interface IFarmOverlapProvider
    {
        bool IsOverlap(Coordinate2D coord, AbstractBuilderManager farmManager);
    }
}
