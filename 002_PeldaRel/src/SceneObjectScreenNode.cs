/*
 * A JSON-serialized vision file that lists no dependencies and never reports itself dirty.
 * ReadFile does nothing, and onReadFromJson parses its input with LitJson's JsonMapper into a
 * separate SceneObjectScreenNode.
 */
using System.Collections.Generic;
using Vision.MovieDirector;
using LitJson;
using UnityEngine;

public class SceneObjectScreenNode : VisionFileJsonSerialized
{
    public override List<string> ListDependence()
    {
        return new List<string>();
    }
    public override bool MarkAsDirty { get { return false; } }
    public override void ReadFile(string filename)
    {

    }
    protected override void onReadFromJson(string json)
    {
        JsonMapper.ToObject<SceneObjectScreenNode>(json);
    }

}
