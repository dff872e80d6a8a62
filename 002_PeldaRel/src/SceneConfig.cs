/*
 * Pairs a scene name with its localized render-setting environment.
 */
using PeldaRel.SaveAndLoad;

public class SceneConfig
{
    public string scene;
    public LocalizedRenderSetting environment;
}
