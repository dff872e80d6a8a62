using FFmpegWrapper;
using QualaDex;
using UnityEngine;
using PeldaRel.TextureCaches;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
}
