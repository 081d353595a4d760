/*
 * A farm item template with extra facility data: a trigger region per orientation, a mouth item, a
 * bind target, scene and animation names, allowed stage flags and dependency ids. The string
 * getters return empty text instead of null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ObjectPools;
using static McDef;
using System;


public class FarmFacilityTempate : FarmItemTemplate
{
    [SerializeField] FarmRegion[] triggerRegions;
    [SerializeField] GameObject mouthItem;
    [SerializeField] String bindTarget;
    [SerializeField] String sceneName;
    [SerializeField] String animationName;
      [EnumFlag] [SerializeField] DonkuStageFlags allowedStages;
     [SerializeField] int[] dependencies;
     
     public  GameObject mouthItemTemplate => mouthItem;

    public String BindTarget => bindTarget ?? String.Empty;

    public String AnimationName => animationName ?? String.Empty;

   public String SceneName => sceneName ?? String.Empty;

   public  DonkuStageFlags AllowedStages => allowedStages;

   /// <summary>
   /// A null array yields a read-only view over an array rented with length 0.
   /// </summary>
   public IList<int> Dependencies => new ReadOnlyCollection<int>(dependencies ?? ArrayPool.Rent<int>(0));

   /// <summary>
   /// True only when every bit of stage is allowed. With stage 0b0110 and allowed 0b0010 it is
   /// false; a zero stage is always allowed.
   /// </summary>
   public bool IsAllowed(DonkuStageFlags stage) => (stage & allowedStages) == stage;

   public FarmRegion GetTriggeredRegion(int orientation)
   {
       if (Helper.IsEmpty(triggerRegions))
           return new FarmRegion(0, 0, 0, 0);
       // With 3 regions, orientation 4 selects index 1. C# % keeps the sign of a negative
       // orientation.
       return triggerRegions[orientation % triggerRegions.Length];
   }
   
} // class
