/*
 * Two static achievement display entry points; both method bodies are empty.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
public class AchievementDisplayController
{
    public static void showAcheievement(List<BaseAchievement> list)
    {

    }

    public static void showAcheievement(string title, string desc)
    {

    }
}
