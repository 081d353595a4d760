/*
 * Plots up to seven days of step counts as a line chart, with the oldest day at the left and
 * ending today. ApplyStep reads the player's daily records from the step counter, going no further
 * back than the profile's creation date, then fills the seven slots. Slots past today get the
 * following dates and zero steps. Point heights are scaled so that maxStep reaches the top of the
 * chart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UiStepCountHistoryData
{
	public int count;
	public System.DateTime date;

	public UiStepCountHistoryData(int step, System.DateTime date)
	{
		this.count = step;
		this.date = date;
	}
}

public class UiDonkuProfileStep : MonoBehaviour 
{
	const int DEFAULT_MAX_STEP = 5000;

	class Point
	{
		public RectTransform rect;
		public Text count;
	}

	UILineRenderer line;
	RectTransform pointParent;
	Text[] txtDate = new Text[7];
	Point[] pts = new Point[7];
	Vector2[] linePts = new Vector2[7];
	/// <summary>
	/// Chart ceiling; it is raised to the largest count seen above DEFAULT_MAX_STEP and is never
	/// lowered, since nothing resets it between calls.
	/// </summary>
	int maxStep = DEFAULT_MAX_STEP;

	void Awake ()
	{
		line = ShortCut.GetComp<UILineRenderer>(transform, "chart/points/line");
		for (int i = 0; i < 7; i++)
		{
			txtDate[i] = ShortCut.GetComp<Text>(transform, "chart/days/" + i.ToString());
			pts[i] = new Point();
			pts[i].rect = ShortCut.GetComp<RectTransform>(transform, "chart/points/" + i.ToString());
			pts[i].count = ShortCut.GetComp<Text>(transform, "chart/points/" + i.ToString() + "/Text");
		}
		pointParent = ShortCut.GetComp<RectTransform>(transform, "chart/points");
	}

	// Use this for initialization
	void Start ()
	{
	}

	public void ApplyStep()
	{
		System.TimeSpan difference = System.DateTime.Now - PlayerDataManager.Instance.PlayerProfile.CreateDate;
		int days = difference.Days;
		// days is capped at 6, so at most seven records are built, oldest first; a profile created
		// two days ago gives three records.
		days = days > 6 ? 6 : days;

		List<UiStepCountHistoryData> rec = new List<UiStepCountHistoryData>();
		for (int i = days; i >= 0; i--)
		{
			System.DateTime date = System.DateTime.Now.AddDays(0 - i);
			int step = StepCounterController.Instance.findRecod(date.ToShortDateString());
			rec.Add(new UiStepCountHistoryData(step, date));
			
            if (step > maxStep && step > DEFAULT_MAX_STEP)
            {
                maxStep = step;
            }
		}
		ApplyStep(rec);
	}

	void ApplyStep(List<UiStepCountHistoryData> stepData)
	{
		for (int i = 0; i < 7; i++)
		{
			if (i < stepData.Count)
			{
				txtDate[i].text = DateTotxt(stepData[i].date);
				ChangeStep(i, stepData[i].count);
			}
			else
			{
				// Empty slots continue the dates from the last record; with three records, slot 3
				// shows the last date plus one day.
				txtDate[i].text = DateTotxt(stepData[stepData.Count - 1].date.AddDays(i - stepData.Count + 1));
				ChangeStep(i, 0);
			}
		}
		line.Points = linePts;
	}

	void ChangeStep(int idx, int stepCount)
	{
		pts[idx].count.text = stepCount.ToString();

		// norm => 0~1
		float norm = (float)stepCount / maxStep;
		norm = norm > 1f ? 1f : norm;
		float YPos = pointParent.sizeDelta.y * norm;
		float XPos = txtDate[idx].rectTransform.anchoredPosition.x;

		linePts[idx] = new Vector2(XPos, YPos);
		// The labelled point and the line vertex share one position, with x taken from that day's
		// date label.
		pts[idx].rect.anchoredPosition = linePts[idx];
	}

	string DateTotxt(System.DateTime date)
	{
		string txtMonth = string.Empty;

		switch (date.Month)
		{
			case 1: txtMonth = "JAN"; break;
			case 2: txtMonth = "FEB"; break;
			case 3: txtMonth = "MAR"; break;
			case 4: txtMonth = "APR"; break;
			case 5: txtMonth = "MAY"; break;
			case 6: txtMonth = "JUN"; break;
			case 7: txtMonth = "JUL"; break;
			case 8: txtMonth = "AUG"; break;
			case 9: txtMonth = "SEP"; break;
			case 10: txtMonth = "OCT"; break;
			case 11: txtMonth = "NOV"; break;
			case 12: txtMonth = "DEC"; break;
			default: break;
		}

		// Puts the day number above the month abbreviation, e.g. "5\nMAR".
		return string.Format("{0}\n{1}", date.Day, txtMonth);
	}

	void Update ()
	{
	}
}
