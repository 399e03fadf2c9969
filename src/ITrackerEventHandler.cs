using UnityEngine;

/// <summary>
/// a tracker event handler receives callbacks with the tracker status.
/// the OnTrackablesUpdated() methos is called after the tracker has updated its state after a new frame
/// </summary>
public interface ITrackerEventHandler
{
	/// <summary>
	/// called each time the tracker finished updating its state
	/// </summary>
    void OnTrackablesUpdated();
}
