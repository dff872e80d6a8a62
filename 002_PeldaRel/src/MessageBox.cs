/*
 * Static shortcuts forwarding to GlobalCanvas: a notice with a default title, a titled message, or
 * a confirm box with callback.
 */
using System;
using PeldaRel.UI;

public partial class MessageBox
{
    public static void Show(string message)
    {
        Show("通知", message);
    }

    public static void Show(string title, string message, Action callback)
    {
        GlobalCanvas.MessageBoxComfirm(message, callback, title);
    }

    public static void Show(string title, string message)
    {
        GlobalCanvas.MessageBox(title, message);
    }
}
