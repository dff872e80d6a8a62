/*
 * Handler receiving a Vision.MovieDirector VisionFile to act on.
 */
using UnityEngine;
public interface IVisionFileCreateHandler 
{
	void Handle(Vision.MovieDirector.VisionFile file);
}
