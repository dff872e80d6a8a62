using UnityEngine;
using UnityEngine.Events;

namespace QualaDex.RemoteResource
{
}
