/*
 * Property attribute marker whose constructor takes and stores nothing.
 */
using UnityEngine;

public class EnumFlagAttribute : PropertyAttribute
{
    public EnumFlagAttribute()
    {

    }
}
