using UnityEngine;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public interface ITrackableEventHandler
{
	/// <summary>
	/// Called when the tracking state of the trackable changed
	/// </summary>
	void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus);
}
