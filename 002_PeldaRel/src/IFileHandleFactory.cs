/*
 * Picks a handler for a file from arguments whose meaning each factory defines.
 */
using UnityEngine;
using Vision.MovieDirector;

public interface IFileHandleFactory
{
	IFileHandler GetHandler(params object[] parms);
}
