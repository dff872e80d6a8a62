/*
 * Global video format list, separate from FFmpegWrapper.VideoFormat; Unknow is the zero default.
 */
using UnityEngine;

public enum VideoFormat
{
    Unknow, MP4, AVI, FLV, MOV
}
