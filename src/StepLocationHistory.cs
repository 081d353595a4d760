/*
 * Collects StepLocation points under string keys, along with a name and start/end time strings;
 * MovmentAnalyzer.AnalyzeMovement reads Points.
 */
using System.Collections.Generic;
using UnityEngine;

public class StepLocationHistory {

    private string name;
    private string startDateTime;
    private string endDateTime;
    private Dictionary<string, StepLocation> points = new Dictionary<string, StepLocation>();

    public StepLocationHistory()
    { 
    }

    /// <summary>
    /// A key already present is ignored, so the first point added under it is kept.
    /// </summary>
    public void addPoint(string key, StepLocation pt)
    {
        if(!points.ContainsKey(key))
        {
            points.Add(key,pt);
        }
    }

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    public string StartDateTime
    {
        get
        {
            return startDateTime;
        }

        set
        {
            startDateTime = value;
        }
    }

    public string EndDateTime
    {
        get
        {
            return endDateTime;
        }

        set
        {
            endDateTime = value;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so additions made through it skip addPoint's duplicate check,
    /// and Dictionary.Add throws on a repeated key.
    /// </summary>
    public Dictionary<string, StepLocation> Points
    {
        get
        {
            return points;
        }
    }
}
