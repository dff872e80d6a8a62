/*
 * Drives a canvas layer during playback. It forwards calls to every live image and text on the
 * canvas and keeps a running set of animations whose time range contains the current time. Each
 * Seek works out which animations leave and which enter that range, calls OnExit or GetReady on
 * them, then seeks every running one. SetCnavas must be called first, since every method reads
 * canvas.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 图形管理器
/// 管理图形层上的所有可视图形
/// </summary>
public class CanvasLayerAnimator : IPlayableObject
{
    private List<ICanvasAnimate> animations = new List<ICanvasAnimate>();
    private List<ICanvasAnimate> runningAnimations = new List<ICanvasAnimate>();

    private ICanvasLayer canvas;

    public ICanvasLayer Canvas
    {
        get
        {
            return canvas;
        }
    }

    public void Prepare()
    {
        Enumerate(item =>
        {
            item.Prepare();
        });
    }

    public void QuitPlay()
    {
        Enumerate(item =>
        {
            item.QuitPlay();
        });
    }

    public void Seek(float time)
    {
        canvas.SetTimelineDirty();

        //只将可见图片信息加载

        if (canvas.Visible)
        {
            Enumerate((item) =>
            {
                item.Seek(time);
            });
        }
        else
        {
            // On a hidden layer the graphics are only turned invisible, not seeked.
            Enumerate((item) =>
            {
                item.SetVisible(false);
            });
        }

        // needToAdd is every animation in range at this time, and needToRemove is the subset not
        // yet running. needToExit is the running ones now out of range.
        List<ICanvasAnimate> needToAdd = animations.FindAll(anim => anim.TimeInterest(time));
        List<ICanvasAnimate> needToRemove = needToAdd.FindAll(anim =>
        {
            return !runningAnimations.Contains(anim);
        });

        List<ICanvasAnimate> needToExit = runningAnimations.FindAll(anim =>
        {
            return !needToAdd.Contains(anim);
        });

        // Leaving animations run OnExit before entering ones run GetReady. All in-range animations
        // are seeked only after both lists are updated.
        foreach (ICanvasAnimate item in needToExit)
        {
            item.OnExit();
            runningAnimations.Remove(item);
        }

        foreach (ICanvasAnimate item in needToRemove)
        {
            item.GetReady();
            runningAnimations.Add(item);
        }

        //进行动画的seek
        foreach (ICanvasAnimate item in runningAnimations)
        {
            item.Seek(time);
        }
    }

    protected virtual void Enumerate(System.Action<VisionGraphicBehaviour> handle)
    {
        // Images come before texts; items marked as destroyed are skipped.
        foreach(VisionImageBehaviour image in canvas.Images)
        {
            if (!image.MarkAsDestroyed)
            {
                handle(image);
            }
        }

        foreach (VisionTextBehaviour text in canvas.Texts)
        {
            if (!text.MarkAsDestroyed)
            {
                handle(text);
            }
        }
    }

    internal void SetCnavas(ICanvasLayer canvasLayer)
    {
        canvas = canvasLayer;
    }

    internal void AddAnimates(params ICanvasAnimate[] list)
    {
        animations.AddRange(list);
    }

    internal void AddAnimates(List<ICanvasAnimate> list)
    {
        animations.AddRange(list);
    }

    internal void RemoveAnimations(List<ICanvasAnimate> list)
    {
        // Removes one occurrence per listed entry.
        for (int i = list.Count,index = 0; index < i; index++)
        {
            animations.Remove(list[index]);
        }
    }

    internal void SetCnavasAnimate(ICanvasAnimate hide, ICanvasAnimate show)
    {
        AddAnimates(show, hide);

        float beginShow = show.StartTime;
        float endHide = hide.End;

        float beginHide = hide.StartTime;
        float endShow = show.End;

        // Fills the gaps around the pair. With show at 2 to 3, hide at 8 to 9 and a capture length
        // of 20, keep-invisible animations are added with 0 and 2 and with 9 and 20, and a
        // keep-visible one with 3 and 8.
        if (beginShow > 0)
        {
            AddAnimates(new icanim_KeepCanvasInvisible(canvas, 0, beginShow));
        }

        if (endHide < Player.CaptureMaxLength)
        {
            AddAnimates(new icanim_KeepCanvasInvisible(canvas, endHide, Player.CaptureMaxLength));
        }

        if (endShow < beginHide)
        {
            AddAnimates(new icanim_KeepCanvasVisible(canvas, endShow, beginHide));
        }

    }
}
