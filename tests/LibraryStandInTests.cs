using System;
using System.IO;
using System.Linq;
using TMPro;
using TriLibCore;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class LibraryStandInTests : EngineTest
{
    [Fact]
    public void FileDialogAnswersWithWhatTheTestGives()
    {
        StandaloneFileBrowser.Answers.Enqueue(new[] { "/tmp/a.vscene", "/tmp/b.vscene" });
        StandaloneFileBrowser.Answers.Enqueue(new string[0]);
        var picked = StandaloneFileBrowser.OpenFilePanel("open", "", new[] { new ExtensionFilter("scene", ".vscene") }, false);
        Assert.Equal(new[] { "/tmp/a.vscene" }, picked.Select(i => i.Name));
        Assert.Null(StandaloneFileBrowser.SaveFilePanel("save", "", "new", "mp4"));
        Assert.Empty(StandaloneFileBrowser.OpenFolderPanel("folder", "", false));
    }

    [Fact]
    public void ModelLoaderReportsThatItHasNoImporter()
    {
        IContextualizedError error = null;
        var context = AssetLoader.LoadModelFromStream(new MemoryStream(), "m.fbx", "fbx", onError: e => error = e);
        Assert.True(context.Completed);
        Assert.Null(context.RootGameObject);
        Assert.IsType<NotSupportedException>(error.GetInnerException());
    }

    [Fact]
    public void FontAssetKeepsItsFontAndAtlas()
    {
        var asset = TMP_FontAsset.CreateFontAsset(new Font("Arial"));
        Assert.Equal("Arial", asset.name);
        Assert.Same(asset.atlas, asset.atlasTextures[0]);
        Assert.Equal(AtlasPopulationMode.Dynamic, asset.atlasPopulationMode);
        var text = new GameObject("t", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        text.text = "ab\ncd";
        Assert.True(text.preferredHeight > text.fontSize);
    }

    [Fact]
    public void AlignmentIsAHorizontalPlusAVerticalFlag()
    {
        Assert.Equal(514, (int)TextAlignmentOptions.Center);
        Assert.Equal(1 + 256, (int)TextAlignmentOptions.TopLeft);
        Assert.Equal(4 + 1024, (int)TextAlignmentOptions.BottomRight);
        Assert.Equal(FontStyles.Bold | FontStyles.Italic, (FontStyles)3);
    }

    [Fact]
    public void ParameterOverridesGiveTheirValueByType()
    {
        ParameterOverride p = new VignetteModeParameter { value = VignetteMode.Masked };
        Assert.Equal(VignetteMode.Masked, p.GetValue<VignetteMode>());
        ParameterOverride f = new FloatParameter { value = 0.5f };
        Assert.Equal(0.5f, f.GetValue<float>());
        var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        profile.settings.Add(ScriptableObject.CreateInstance<Bloom>());
        Assert.True(profile.HasSettings<Bloom>());
        Assert.False(profile.HasSettings<Vignette>());
    }

    [Fact]
    public void LookRotationTurnsForwardOntoTheDirection()
    {
        Quaternion q = Unity.Mathematics.quaternion.LookRotation(new Vector3(1, 0, 0), Vector3.up);
        // A quarter turn about +Y takes +Z to +X.
        Assert.Equal(Math.Sqrt(0.5), q.y, 4);
        Assert.Equal(Math.Sqrt(0.5), q.w, 4);
        Assert.Equal(0, q.x, 4);
        Assert.Equal(0, q.z, 4);
    }

    [Fact]
    public void ObjFileImportsAsOneMeshPerObject()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".obj");
        File.WriteAllText(file, "o quad\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvn 0 0 1\nf 1/1/1 2/1/1 3/1/1 4/1/1\no tri\nf -4 -3 -2\n");
        try
        {
            var scene = new Assimp.AssimpContext().ImportFile(file);
            Assert.Equal(2, scene.MeshCount);
            var quad = scene.Meshes[0];
            Assert.Equal("quad", quad.Name);
            Assert.Equal(4, quad.VertexCount);
            Assert.Equal(4, quad.Faces[0].IndexCount);
            Assert.Equal(4, quad.Normals.Count);
            Assert.Equal(1f, quad.Vertices[2].Y);
            Assert.Equal(3, scene.Meshes[1].Faces[0].IndexCount);
            Assert.Equal(1f, scene.Meshes[1].Vertices[1].X);
        }
        finally { File.Delete(file); }
        Assert.Throws<Assimp.AssimpException>(() => new Assimp.AssimpContext().ImportFile(typeof(LibraryStandInTests).Assembly.Location));
    }

    [Fact]
    public void BrowserLoadsNothingAndPassesStringsAsJson()
    {
        var browser = new GameObject("b").AddComponent<ZenFulcrum.EmbeddedBrowser.Browser>();
        bool loaded = false;
        browser.onLoad += _ => loaded = true;
        browser.WhenLoaded(() => loaded = true);
        browser.LoadURL("https://example.invalid/login", true);
        PlayerLoop.RunFrames(3);
        Assert.False(loaded);
        Assert.Equal("https://example.invalid/login", browser.Url);
        Assert.Equal("\"a\\\"b\\n\"", new ZenFulcrum.EmbeddedBrowser.JSONNode("a\"b\n").AsJSON);
    }
}
