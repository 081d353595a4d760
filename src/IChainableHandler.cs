// A facility that links with its neighbours of the same kind: the id FarmExtensions chains by.
public interface IChainableHandler
{
    int ChainInstanceId { get; }
}
