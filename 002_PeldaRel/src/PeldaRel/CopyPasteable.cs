namespace PeldaRel
{
    /// <summary>
    /// 可以复制粘贴的对象. 复制后放入剪贴板, 粘贴直到 isDone 才从剪贴板移除.
    /// </summary>
    public interface CopyPasteable
    {
        bool CouldCopy { get; }

        bool CouldPaste { get; }

        bool isDone { get; }

        void Copy();

        void Paste();
    }
}
