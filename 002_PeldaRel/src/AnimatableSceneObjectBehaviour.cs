/*
 * Holds a settable list of motion names and a default motion; its playback hooks are empty and it
 * returns no config file.
 */
using Vision.MovieDirector;

public class AnimatableSceneObjectBehaviour : SceneObjectBehaviour
{
	public string[] Motions { get; set; }
	public virtual string DefaultMotion { get; set; }
	public override void Prepare() { }
	public override void QuitPlay() { }

	internal override VisionFile GetConfigFile()
	{
		return null;
	}

	public override void Seek(float time)
	{

	}

}
