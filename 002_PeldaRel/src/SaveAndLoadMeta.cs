/// <summary>
/// 项目文件的元数据: 格式, 用来打开它的加载器类名 (SaveAndLoad.GetCustomLoader 用 Type.GetType 创建), 提示文字
/// </summary>
public class SaveAndLoadMeta
{
    public string Format;

    public string CustomLoader;

    public string Hinted;
}
