/*
 * Eight point states; Empty is zero, so new arrays start Empty.
 */
using UnityEngine;

public enum PointType { 
	Empty, OpenLine, 
	Border, BorderUnlinked, 
	BorderUnlinkedCorner, 
	InnerArea,
	FillerRight, FillerLeft
}
