/*
 * Defines the serializable media base for board stages and an image type that loads its texture
 * from an asset resolved through the current scene's AssetDatabase. BoardImage reloads
 * asynchronously, uses a generation counter to ignore downloads that finish after a newer reload
 * has started, and builds resized copies on demand, cached per size. The static helpers draw an
 * image file onto a transparent bitmap of a given size with System.Drawing, then pass the result
 * to Unity as PNG bytes.
 */
using LitJson;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UnityEngine;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;

namespace PeldaRel.Datas
{
    [Serializable]
    public class BoardGraphic : BoardUnit
    {
        /// <summary>
        /// Type tag that BoardStage.CreateMediaFrom reads to pick the concrete subtype when loading
        /// from JSON.
        /// </summary>
        public BoardGraphicType Type;
        public string md5;

        [IgnoreAttribute]
        public virtual Texture texture { get; }

        [IgnoreAttribute]
        public virtual Texture thumbnail => texture;

        public Vector2 Tilling = Vector2.one;
        public Vector2 Offset = Vector2.zero;
    }

    class BoardImage : BoardGraphic
    {
        [IgnoreAttribute]
        Texture2D _tex;

        /// <summary>
        /// Generation counter, increased on each reload so that callbacks from older reloads can be
        /// recognised.
        /// </summary>
        [IgnoreAttribute]
        int sid;
        [IgnoreAttribute]
        public override Texture texture => _tex;

        [IgnoreAttribute]
        System.Collections.Generic.Dictionary<string, Texture2D> cachedGraphics = new System.Collections.Generic.Dictionary<string, Texture2D>();

        public BoardImage()
        {
            Type = BoardGraphicType.Image;
        }
        public BoardImage(string imageFile) : this()
        {
            ReloadFrom(imageFile);
        }
        public void Reload()
        {
            ReloadFrom(md5);
        }
        public void ReloadFrom(string asset)
        {
            // The current generation is captured in cid. If another reload starts before this
            // download finishes, sid moves on and the older result is dropped.
            sid++;
            int cid = sid;
            // Writes the resolved hash into md5, which Reload and Create use later. This needs
            // AssetDatabase.Init to have run.
            Common.AssetDatabase.CurrentScene.tryGetResource(asset, out md5, out string imagefile);

            DownloadMgr.DownloadThumbnailAsync(imagefile, OnFinish);
            void OnFinish(Texture2D t) {
                if (cid == sid)
                {
                    _tex = t;
                }
                // Every finished download, stale or not, empties the size cache, so resized copies
                // are rebuilt from the new file.
                cachedGraphics = new System.Collections.Generic.Dictionary<string, Texture2D>();
            }
        }
        public Texture2D Create(int width , int height)
        {
            // Cache key; for example, a 512 by 256 request uses 512_256.
            string key = $"{width}_{height}";
            if (!cachedGraphics.ContainsKey(key))
            {
                // The file is resolved again from md5, and only on a cache miss.
                Common.AssetDatabase.CurrentScene.tryGetResource(md5, out string _md5, out string imagefile);
                var resizedtex = CreateWithAutoCalculate(width, height, imagefile);
                cachedGraphics.Add(key, resizedtex);
            }
            // The resized copy becomes the current texture, replacing whatever the last reload
            // set.
            _tex = cachedGraphics[key];
            return _tex;
        }

        /// <summary>
        /// Fits the whole image inside the target without stretching and centres it on a
        /// transparent background.
        /// </summary>
        public static Texture2D CreateWithAutoCalculate(int width, int height, string imagefile)
        {
            Image image = new Bitmap(width, height);
            using (Image img = Image.FromFile(imagefile))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    var imgWidth = img.Width;
                    var imgHeight = img.Height;

                    // 计算不拉伸图片的缩放比例
                    float scale = Mathf.Min((float)width / imgWidth, (float)height / imgHeight);
                    // Example: a 400x400 image drawn into 200x100 gets scale min(0.5, 0.25) =
                    // 0.25, so it becomes 100x100 and is drawn at (50, 0).
                    int newWidth = (int)(imgWidth * scale);
                    int newHeight = (int)(imgHeight * scale);

                    // 计算缩放后的图片绘制坐标
                    int destX = (width - newWidth) / 2;
                    int destY = (height - newHeight) / 2;
                    Rectangle destRect = new Rectangle(destX, destY, newWidth, newHeight);

                    graphics.Clear(Color.Transparent);
                    graphics.DrawImage(img, destRect);
                }
            }

            // The PNG round trip moves the bitmap into Unity. LoadImage replaces the texture's
            // contents and size with the decoded image.
            Texture2D texture2D = new Texture2D(width, height);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, ImageFormat.Png);
                byte[] pngData = memoryStream.ToArray();
                texture2D.LoadImage(pngData);
            }
            return texture2D;
        }

        /// <summary>
        /// Draws the image into the caller's rectangle as given, so the rectangle alone decides
        /// scaling and any distortion. Areas outside it stay transparent.
        /// </summary>
        public static Texture2D Create(int width, int height, string imagefile ,Rectangle rect)
        {
            Image image = new Bitmap(width, height);
            using (Image img = Image.FromFile(imagefile))
            {
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.Transparent);
                    graphics.DrawImage(img, rect);
                }
            }

            Texture2D texture2D = new Texture2D(width, height);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, ImageFormat.Png);
                byte[] pngData = memoryStream.ToArray();
                texture2D.LoadImage(pngData);
            }
            return texture2D;
        }
    }
}
