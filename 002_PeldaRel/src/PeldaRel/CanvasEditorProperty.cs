/*
 * Builds canvas graphics inside the editor and manages their deletion flags. CreateImage resolves
 * a local image file, falling back to the download cache. It wraps the image in a one-second image
 * clip sized to at most a third of its parent, starts it at the player's current time (no earlier
 * than the canvas timeline start) and hands it to the editor history. The CreateText overloads
 * build a default text clip; the asset variant also applies a font style read from a JSON file.
 * MarkAsDestroyed and PurgeMarkedAsDestoryed work on the same Record target array: the first only
 * sets or clears flags, and the second destroys the objects that are still flagged.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using System.IO;
using Vision.MovieDirector;
using static PeldaRelEditor;

namespace PeldaRel
{
    internal static class CanvasEditorProperty
    {
        internal static void CreateText(ICanvasLayer activeCanvas, AnimizAssetInfo asset, string preservefile, bool hittest)
        {
            // The preserve file is read as JSON font style data, and the new text spans two
            // seconds from the player's current time on the editor's active canvas.
            var fontstyle = VisionHelper.ToObject<FontStyleData>(File.ReadAllText(preservefile));
            var text = CreateText(Editor.CanvasEditor.ActiveCanvas, Player.Time.time, Player.Time.time + 2) as ExAsset.VisionTextBehaviourTMPro;
            text.FontStyleData = fontstyle;
            // The style is applied both to the stored data and to the text component's font
            // material, so the visible text matches what is saved.
            FontStyleDataHelper.ApplyTo(fontstyle, text.TextComponent.fontMaterial);
            text.name = "新建文本（" + asset.name + "）";
        }

        internal static void CreateImage(ICanvasLayer activeCanvas, AnimizAssetInfo asset, string preservefile, bool hittest = false) {
            // When no path is given, the download cache is tried with the asset URL; if asset is
            // null, a null URL is passed on.
            if (string.IsNullOrEmpty(preservefile)) {
                EvravelDebug.TipsError("图像源文件不存在, 重新获取.");
                DownloadMgr.TestCacheFile(asset?.url, out preservefile);
            }
            // This is checked again after the cache lookup, since the lookup may still give
            // nothing or a path to a missing file.
            if (string.IsNullOrEmpty(preservefile) || !File.Exists(preservefile)) {
                PeldaRel.UI.GlobalCanvas.MessageBox("图像内容不存在, 请检查后在尝试.");
                return;
            }
            // The display name comes from the asset when there is one, or else from the file name
            // without its extension.
            var assetName = "";
            if(asset != null)
                assetName = asset.name;
            else 
                assetName = System.IO.Path.GetFileNameWithoutExtension(preservefile);
            var data = GraphicSystemManager.CreateFrom(preservefile, "");
            var graphic = GraphicSystemManager.CreateImageToActiveCanvas();
            var clip = new RawImageClip {
                ExtraData = data,
                data = new VisionGraphicData(),
                ExistTime = 1f
            };
            clip.data = new VisionGraphicData();
            clip.data.Size = data.OriginSize;
            clip.data.Name = assetName;
            // clampSize reads the graphic's current parent as a RectTransform, so the graphic must
            // already sit under one here; the SetParent call below comes later.
            clampSize(clip.data, graphic);
            clip.start = Player.Time.time;
            var canvasStart = activeCanvas.Timeline.StartTime;
            // Example: player time 1.5 on a canvas whose timeline starts at 3 gives start 3 and
            // end 4, using the one-second ExistTime.
            if (clip.start < canvasStart) {
                clip.start = canvasStart;
            }
            clip.end = clip.start + clip.ExistTime;
            graphic.SetData(clip);
            graphic.SetParent(activeCanvas);
            Editor.History.RegisterCreatedObjects(new VisionGraphicBehaviour[] { graphic });
        }

        public static bool MarkAsDestroyed(Record record, bool destroyed) {
            // Target is cast to a graphic array and null entries are skipped; the method always
            // returns true.
            foreach (VisionGraphicBehaviour target in (VisionGraphicBehaviour[])record.Target) {
                if(target != null)
                    target.MarkAsDestroyed = destroyed;
            }
            return true;
        }

        public static VisionTextBehaviour CreateText(ICanvasLayer parent, float start, float end) {
            // Defaults are a 180x60 box with centered pivot and anchors, font size 40, normal
            // style, top-left alignment stored both as enum value and as name, and a fixed
            // serialized material style.
            var clip = new TextClip();
            clip.ExtraData.Text = "新建文本";
            clip.data = new VisionGraphicData {
                Size = new UnityEngine.Vector2(180, 60),
                Name = "新建文本",
                Pivot = UnityEngine.Vector2.one * .5f,
                AnchorMax = UnityEngine.Vector2.one * .5f,
                AnchorMin = UnityEngine.Vector2.one * .5f
            };
            clip.ExtraData.FontSize = 40;
            clip.ExtraData.FontStyle = (int)(TMPro.FontStyles.Normal);
            clip.ExtraData.Alignment = (int)(TMPro.TextAlignmentOptions.TopLeft);
            clip.ExtraData.AlignmentString = TMPro.TextAlignmentOptions.TopLeft.ToString();
            clip.ExtraData.Style = "{\"Shader\":\"TextMeshPro/Mobile/Distance Field\",\"Fields\":[{\"FieldName\":\"_FaceColor\",\"Type\":3,\"Value\":\"RGBA(1.000, 1.000, 1.000, 1.000)\"},{\"FieldName\":\"_FaceDilate\",\"Type\":1,\"Value\":\"0\"},{\"FieldName\":\"_OutlineSoftness\",\"Type\":1,\"Value\":\"0\"}]}";
            clip.start = start;
            clip.end = end;
            var text = GraphicSystemManager.CreateText();
            text.transform.SetParent(parent.TargetContainer);
            // After parenting to the layer's container, the local transform is reset so the text
            // starts at the container origin, unrotated and unscaled.
            text.transform.localPosition = UnityEngine.Vector3.zero;
            text.transform.localEulerAngles = UnityEngine.Vector3.zero;
            text.transform.localScale = UnityEngine.Vector3.one;
            text.SetText(clip);
            text.SetParent(parent);
            return text;
        }

        public static void PurgeMarkedAsDestoryed(Record record) {
            // Only targets that are still flagged are destroyed, so clearing the flag through
            // MarkAsDestroyed beforehand keeps an object alive.
            foreach (VisionGraphicBehaviour target in (VisionGraphicBehaviour[])record.Target) {
                if (target != null && target.MarkAsDestroyed) {
                    UnityEngine.Object.DestroyImmediate(target.gameObject);
                }
            }
        }

        private static void clampSize(VisionGraphicData data, VisionGraphicBehaviour graphic) {
            // The limit is one third of the parent's rect. Example: a 1920x1080 parent gives
            // 639.4x359.6, and a 1000x500 image scales by 0.6394 to 639.4x319.7.
            var canvasSize = (graphic.transform.parent as UnityEngine.RectTransform).rect.size;
            canvasSize *= 0.333f;

            // Scaling keeps the aspect ratio. Width is checked first and returns; the height check
            // runs only when the width already fits, e.g. 400x600 scales by 0.5993 to 239.7x359.6.
            if (data.Size.x > canvasSize.x) {
                var scaled = canvasSize.x / data.Size.x;
                data.Size = data.Size * scaled;
                return;
            }

            if (data.Size.y > canvasSize.y) {
                var scaled = canvasSize.y / data.Size.y;
                data.Size = data.Size * scaled;
            }
        }
    }
}
