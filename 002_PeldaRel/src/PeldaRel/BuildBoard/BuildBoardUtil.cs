/*
 * Teaches LitJson to read and write the abstract BoardGraphic type. The importer picks the
 * concrete class from the "Type" field, and the exporter writes each object through VisionHelper.
 */
using LitJson;

using System;
using PeldaRel.Datas;

namespace PeldaRel.BuildBoard
{
    internal static class BuildBoardUtil
    {
        public static void Touch()
        {
            // 注册Json反序列化和序列化方法
            ImporterFunc<string, BoardGraphic> importer = (json) =>
            {
                var jsonObject = VisionHelper.ToObject(json);
                // "Type" is read as an int and cast to the enum. Image and Video become their own
                // classes. Unknown, or any value not listed, logs an error and yields null.
                var type = (BoardGraphicType)(int)jsonObject["Type"];

                switch (type)
                {
                    case BoardGraphicType.Image:
                        {
                            var imgBoard = VisionHelper.ToObject<BoardImage>(json);
                            return imgBoard;
                        }
                    case BoardGraphicType.Video:
                        {
                            var videoBoard = VisionHelper.ToObject<BoardVideo>(json);
                            return videoBoard;
                        }
                    case BoardGraphicType.Unknown:
                    default:
                        EvravelDebug.LogError("创建媒体场景失败");
                        return null;
                }
            };
            // JsonWriter.Write(string) writes the VisionHelper JSON as one string value. That is
            // why the importer is registered for string input.
            JsonMapper.RegisterExporter<BoardGraphic>((b, w) => { w.Write(VisionHelper.ToJson(b, false)); });
            JsonMapper.RegisterImporter(importer);

            UnityEngine.Debug.Log("注册BoardGraphic导入导出");

        }
    }
}
