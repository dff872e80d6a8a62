/*
 * Exposes a list of selected Unity objects alongside a single item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalraRio.Unity
{
    public interface IVisionSelecter
    {
        public List<UnityEngine.Object> Items { get;}
        public UnityEngine.Object item { get; }

    }
}
