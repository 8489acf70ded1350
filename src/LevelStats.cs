/*
 * Collects per-level analytics: how long and how often each camera target held focus, how many
 * times each hill was dragged, and the level time and drag totals. It submits them through
 * AnalyticsManager when GameController reports the level finished or aborted. The CameraTarget
 * setter accumulates focus time from StatsManager time, so each report first clears the target to
 * close the open interval. Before sending, the target and hill dictionaries get zero entries for
 * every active pooled object, so untouched ones still appear. numLevels is static and counts
 * completions across levels until ResetLevelCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

public class LevelStats : SingletonBehavior<LevelStats>
{
	/// <summary>
	/// This is a value type, so the setter must copy it out of the dictionary, change it and store
	/// it back.
	/// </summary>
	private struct CameraTargetStats
	{
		public float timeActive;

		public int timesFocussed;
	}

	private float cameraTargetActivationTime;

	private float endTransitionStartTime;

	private CameraTarget _cameraTarget;

	private Dictionary<CameraTarget, CameraTargetStats> cameraTargetStats = new Dictionary<CameraTarget, CameraTargetStats>();

	private Dictionary<GameObject, int> draggedHills = new Dictionary<GameObject, int>();

	public static int numLevels { get; private set; }

	public CameraTarget CameraTarget
	{
		get
		{
			return _cameraTarget;
		}
		set
		{
			// Reassigning the same target does nothing, so the time is not split and the count is
			// not raised.
			if (_cameraTarget == value)
			{
				return;
			}
			if (_cameraTarget != null)
			{
				// This closes the previous focus interval. A target activated at 10.0 and replaced
				// at 14.5 gains 4.5 seconds and one focus. The indexer relies on the target having
				// been added when it became current.
				float focusDuration = SingletonBehavior<StatsManager>.Instance.Time - cameraTargetActivationTime;
				CameraTargetStats stats = cameraTargetStats[_cameraTarget];
				stats.timeActive += focusDuration;
				stats.timesFocussed++;
				cameraTargetStats[_cameraTarget] = stats;
			}
			_cameraTarget = value;
			if (_cameraTarget != null && !cameraTargetStats.ContainsKey(_cameraTarget))
			{
				cameraTargetStats.Add(_cameraTarget, default(CameraTargetStats));
			}
			// The timestamp is also set when value is null, and the next non-null target starts
			// timing from it.
			cameraTargetActivationTime = SingletonBehavior<StatsManager>.Instance.Time;
		}
	}

	public static void ResetLevelCount()
	{
		numLevels = 0;
	}

	public void DraggedHill(Terraform terraform)
	{
		// Drags are counted per GameObject: the first drag stores 1, and later drags increment it.
		if (draggedHills.ContainsKey(terraform.gameObject))
		{
			draggedHills[terraform.gameObject]++;
		}
		else
		{
			draggedHills.Add(terraform.gameObject, 1);
		}
	}

	private string LevelName => SingletonBehavior<AnalyticsManager>.Instance.CleanupNameString(LevelLoader.LevelName);

	private string LevelProgressionString => "Level:" + LevelName + ":Progression";

	private void Start()
	{
		SingletonBehavior<GameController>.Instance.levelFinished.AddListener(Completed);
		SingletonBehavior<GameController>.Instance.levelAborted.AddListener(Aborted);
		SingletonBehavior<AnalyticsManager>.instance.SubmitProgression(LevelProgressionString, AnalyticsManager.ProgressionType.Start);
	}

	public void EndTransitionStarted()
	{
		CameraTarget = null;
		// Completed reports the time since this moment as Memory Time. If this method was never
		// called the field is still 0, so Memory Time equals the full StatsManager time.
		endTransitionStartTime = SingletonBehavior<StatsManager>.Instance.Time;
	}

	public void Completed()
	{
		// Clearing the target first credits its last interval before the stats are sent.
		CameraTarget = null;
		string LEVEL = LevelName;
		string category = "Level";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("Time:Completed:" + LEVEL, SingletonBehavior<StatsManager>.Instance.levelTime);
		eventData.Add("Hills Shaped:Completed:" + LEVEL, SingletonBehavior<SplineSelector>.Instance.NumDrags);
		eventData.Add("Memory Time:Completed:" + LEVEL, SingletonBehavior<StatsManager>.Instance.Time - endTransitionStartTime);
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, eventData);
		SingletonBehavior<AnalyticsManager>.Instance.SubmitProgression(LevelProgressionString, AnalyticsManager.ProgressionType.Complete, SingletonBehavior<StatsManager>.Instance.levelTimeRounded);
		SendCameraTargetStats(true);
		SendHillStats(true);
		numLevels++;
	}

	public void Aborted()
	{
		// The name is read before clearing, so the abort event can record which target was on
		// screen.
		CameraTarget cameraTarget = CameraTarget;
		string targetName = ((cameraTarget == null) ? "none" : cameraTarget.gameObject.name);
		CameraTarget = null;
		string LEVEL = LevelName;
		string category = "Level";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("Time:Aborted:" + LEVEL, SingletonBehavior<StatsManager>.Instance.levelTime);
		eventData.Add("Hills Shaped:Aborted:" + LEVEL, SingletonBehavior<SplineSelector>.Instance.NumDrags);
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, eventData);
		category = "Camera Target";
		eventData.Clear();
		// The event carries the target name in its key and a null value.
		eventData.Add("Abort Screen:" + LEVEL + ":" + targetName, null);
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, eventData);
		SingletonBehavior<AnalyticsManager>.Instance.SubmitProgression(LevelProgressionString, AnalyticsManager.ProgressionType.Abort, SingletonBehavior<StatsManager>.Instance.levelTimeRounded);
		SendCameraTargetStats(false);
		SendHillStats(false);
	}

	private void SendCameraTargetStats(bool finished)
	{
		string outcome = (finished ? "Completed:" : "Aborted:");
		ICollection<CameraTarget> activeTargets = PoolActive<CameraTarget>.GetObjects();
		// Targets that never got focus are added with zero time and zero focuses.
		foreach (CameraTarget target in activeTargets)
		{
			if (!cameraTargetStats.ContainsKey(target))
			{
				cameraTargetStats.Add(target, default(CameraTargetStats));
			}
		}
		Dictionary<string, object> activeTimes = new Dictionary<string, object>(cameraTargetStats.Count);
		Dictionary<string, object> focusCounts = new Dictionary<string, object>(cameraTargetStats.Count);
		foreach (KeyValuePair<CameraTarget, CameraTargetStats> cameraTargetStat in cameraTargetStats)
		{
			if (cameraTargetStat.Key.logTime)
			{
				string targetName = SingletonBehavior<AnalyticsManager>.Instance.CleanupNameString(cameraTargetStat.Key.gameObject.name);
				// Names are compared after cleanup, so two targets whose names clean to the same
				// string also collide, and only one of them is sent.
				if (!activeTimes.ContainsKey(targetName))
				{
					activeTimes.Add(targetName, cameraTargetStat.Value.timeActive);
					focusCounts.Add(targetName, cameraTargetStat.Value.timesFocussed);
				}
				else
				{
					Debugger.LogWarning("Analytics: More than one Camera Target with the same name exist: " + targetName, cameraTargetStat.Key);
				}
			}
		}
		string postfix = LevelName;
		string category = "Camera Target:Time:" + outcome + postfix;
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, activeTimes);
		// The activation category uses the same level postfix but has no outcome part.
		category = "Camera Target:Activations:" + postfix;
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, focusCounts);
	}

	private void SendHillStats(bool finished)
	{
		string outcome = (finished ? "Completed:" : "Aborted:");
		ICollection<Terraform> activeHills = PoolActive<Terraform>.GetObjects();
		foreach (Terraform hill in activeHills)
		{
			if (!draggedHills.ContainsKey(hill.gameObject))
			{
				draggedHills.Add(hill.gameObject, 0);
			}
		}
		Dictionary<string, object> dragCounts = new Dictionary<string, object>();
		foreach (KeyValuePair<GameObject, int> draggedHill in draggedHills)
		{
			string hillPath = SingletonBehavior<AnalyticsManager>.Instance.CleanupNameString(draggedHill.Key.GetPath());
			// Only the last 64 characters are kept, so a 70-character path loses its first 6.
			if (hillPath.Length > 64)
			{
				hillPath = hillPath.Substring(hillPath.Length - 64);
			}
			if (!dragCounts.ContainsKey(hillPath))
			{
				dragCounts.Add(hillPath, draggedHill.Value);
			}
			else
			{
				Debugger.LogWarning("Analytics: More than one hill with the same path exist: " + hillPath, draggedHill.Key);
			}
		}
		string postfix = LevelName;
		string category = "Hill:Terraform Shaped:" + outcome + postfix;
		SingletonBehavior<AnalyticsManager>.Instance.Submit(category, dragCounts);
	}
}
