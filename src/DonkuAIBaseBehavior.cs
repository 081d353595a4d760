using UnityEngine;

/// <summary>
/// Abstract with no members; it adds only a shared base over FENSALIXBaseObject.
/// </summary>
public abstract class DonkuAIBaseBehavior : FENSALIXBaseObject
{
}
