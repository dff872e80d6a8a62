using FFmpegWrapper;
using QualaDex;
using UnityEngine;
using PeldaRel.TextureCaches;
using PeldaRel.UI;
using Ext = QualaDex.EvravelExt;
using AlignArgs = UnityGUIFramework.Essential.UIElementAlignArgs;

namespace PeldaRel.Timelines
{
}
