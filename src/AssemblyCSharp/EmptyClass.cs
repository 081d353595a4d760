namespace AssemblyCSharp
{
    /// <summary>
    /// Has no members or behaviour of its own.
    /// </summary>
    public class EmptyClass
    {
    }
}
