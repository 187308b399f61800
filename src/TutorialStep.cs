/*
 * Serializable settings for one tutorial step: a dialog and a click area, custom logic, an
 * optional location-progress skip, an event with a wait flag, and a flag for saving the step
 * index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class TutorialStep
{
	public string name;
	public RectTransform m_dialog;
	public RectTransform m_clickRect;
	public UnityEvent m_customStepLogic;

	public bool m_useSkipOnLocationProgress;
	public MapLocationProgress m_skipOnLocationProgress;

	public bool m_waitForEvent = true;
	public SimpleEvents m_event = SimpleEvents.Tutorial1;

	public bool m_saveStepIndex = true;
}
