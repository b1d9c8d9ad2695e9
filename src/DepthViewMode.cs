/*
 * Two depth view modes: separate source readers or one multi-source reader.
 */
using UnityEngine;
using Windows.Kinect;

public enum DepthViewMode
{
	SeparateSourceReaders,
	MultiSourceReader,
}
