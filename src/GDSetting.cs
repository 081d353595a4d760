/*
 * Global float settings by key, such as PLINKO_COST read by PlinkoGameMgr.
 */
using System.Collections.Generic;
using UnityEngine;

public class GDSetting {

    public static readonly Dictionary<string, float> datas = new Dictionary<string, float>();
}
