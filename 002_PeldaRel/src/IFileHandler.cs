/*
 * Checks a file name for support and builds a VisionFile from it.
 */
using UnityEngine;

using Vision.MovieDirector;
public interface IFileHandler
{
	bool CanHandle(string fileName);
	VisionFile Generate(string fileName);
}
