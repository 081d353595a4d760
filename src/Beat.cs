/*
 * Parses one beat token into a duration, a play mode and note groups that callers read through
 * Duration, AudioNote and BeatMode. The constructor first splits off an explicit duration after
 * "~". It then passes the rest, or the whole token, to CheckSpecialChar, which recognises a
 * separator character, sets the mode and returns the split notes. A plain token without "~"
 * becomes a single note whose duration comes from the letters in it, through GetMuteDuration.
 * Every constructor path adds exactly one inner list to audioNotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Beat
{
	/// <summary>
	/// Defaults to 1; it is replaced by the value after "~" or by the letter sum from
	/// GetMuteDuration.
	/// </summary>
	private float duration = 1f;
	private float min_accept_duration;
	private float max_accept_duration;
	private float delay = 0;
	private float column = 0;
	private string audioNote;
	private NoteDef.BeatPlayMode beatPlayMode;
	/// <summary>
	/// One inner list per beat; its strings are the notes played together, averaged or as soon as
	/// possible, according to beatPlayMode.
	/// </summary>
	private List<List<string>> audioNotes = new List<List<string>>();

	public Beat(string json)
	{
		var notes = new List<string>();

		// With "~", only the first two parts are used: tmpones[0] is the note text and tmpones[1]
		// the duration, so "A~0.5" gives note "A" with duration 0.5.
		if (json.Contains("~"))
		{
			string[] tmpones = json.Split('~');
			// The invariant culture makes "0.5" parse with '.' as the decimal mark whatever the
			// device locale is.
			duration = Convert.ToSingle(tmpones[1], System.Globalization.CultureInfo.InvariantCulture);
			//check wather is special char
			var specialChar = CheckSpecialChar(tmpones [0]);
			// On this path beatPlayMode is set only by CheckSpecialChar; a plain note keeps the
			// field's default value.
			if(specialChar != null){
				audioNotes.Add (specialChar);
			}else{
				notes.Add (tmpones [0]);
				audioNotes.Add (notes);
			}
		}
		else
		{
			var specialChar = CheckSpecialChar(json);
			if(specialChar != null){
				audioNotes.Add (specialChar);
			}else{
				beatPlayMode = NoteDef.BeatPlayMode.single;
				notes.Add(json);
				// The duration is the sum of the distinct duration letters found in the token, for
				// example "WU" gives 0.25 + 1 = 1.25.
				float tmpDuration = GetMuteDuration(json);
                // A token with none of the letters sums to 0 and falls back to a duration of 1.
                duration = tmpDuration == 0 ? 1 : tmpDuration;
				audioNotes.Add (notes);
			}
		}
	}

	public float Duration
	{
		get { return duration; }
		set { duration = value; }
	}

	/// <summary>
	/// Checks separators in a fixed order and the first one present wins: "^" gives average, "%",
	/// "!" and "@" give asap, "." gives sametime. One pair of enclosing parentheses is trimmed
	/// first, so "(A^B)" yields ["A", "B"] in average mode. Returns null and leaves beatPlayMode
	/// untouched when no separator is present.
	/// </summary>
	private List<string> CheckSpecialChar(string json){
		List<string> notes = null;

		if (json.Contains ("^")) {
			//average
			json = json.TrimStart('(');
			json = json.TrimEnd(')');

			string[] tmpones = json.Split('^');
			notes = new List<string> ();
			// Adjacent separators keep empty strings, for example "A^^B" gives three entries.
			for (var i = 0; i < tmpones.Length; i++) {
				notes.Add (tmpones [i]);
			}

			beatPlayMode = NoteDef.BeatPlayMode.average;
		}else if(json.Contains("%")){
			json = json.TrimStart('(');
			json = json.TrimEnd(')');

			string[] tmpones = json.Split('%');
			notes = tmpones.ToList ();

			beatPlayMode = NoteDef.BeatPlayMode.asap;
		}else if(json.Contains("!")){
			json = json.TrimStart('(');
			json = json.TrimEnd(')');

			string[] tmpones = json.Split('!');
			notes = tmpones.ToList ();
			beatPlayMode = NoteDef.BeatPlayMode.asap;
		}else if (json.Contains("@")){
			json = json.TrimStart('(');
			json = json.TrimEnd(')');

			string[] tmpones = json.Split('@');
			notes = tmpones.ToList ();
			beatPlayMode = NoteDef.BeatPlayMode.asap;
		}else if(json.Contains(".")){
			//same time
			json = json.TrimStart('(');
			json = json.TrimEnd(')');

			string[] tmpones = json.Split('.');
			notes = new List<string> ();
			for (var i = 0; i < tmpones.Length; i++) {
				notes.Add (tmpones [i]);
			}

			beatPlayMode = NoteDef.BeatPlayMode.sametime;
		}

		return notes;
	}

	/// <summary>
	/// Returns an empty list, not a one-element list, when the separator is absent; otherwise it
	/// returns every part of the split.
	/// </summary>
	private List<string> SplitString(string str, char v)
	{
		var notes = new List<string> ();

		if (str.Contains (v.ToString())) {
			string[] tmpones = str.Split(v);
			for (var i = 0; i < tmpones.Length; i++) {
				notes.Add (tmpones [i]);
			}
		}

		return notes;
	}

	/// <summary>
	/// Uses Contains, so a repeated letter counts once: "WW" gives 0.25. The largest possible sum,
	/// with all six letters, is 15.75.
	/// </summary>
	private float GetMuteDuration(string beatNote)
	{
		float tmpDuration = 0;

		if (beatNote.Contains("W"))
		{
			tmpDuration = tmpDuration + 0.25f;
		}

		if (beatNote.Contains("V"))
		{
			tmpDuration = tmpDuration + 0.5f;
		}

		if (beatNote.Contains("U"))
		{
			tmpDuration = tmpDuration + 1f;
		}

		if (beatNote.Contains("T"))
		{
			tmpDuration = tmpDuration + 2f;
		}

		if (beatNote.Contains("S"))
		{
			tmpDuration = tmpDuration + 4f;
		}

		if (beatNote.Contains("R"))
		{
			tmpDuration = tmpDuration + 8f;
		}

		return tmpDuration;
	}

    /// <summary>
    /// Exposes the internal list itself, so changes made by callers affect this beat.
    /// </summary>
    public List<List<string>> AudioNote
    {
        get { return audioNotes; }
    }

    public NoteDef.BeatPlayMode BeatMode{
		get { return beatPlayMode; }
	}
}
