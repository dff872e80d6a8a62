/*
 * Holds a light description and the transform that places it, both serialized by Unity with the
 * object that owns them.
 */
using System;
using UnityEngine;

[Serializable]
public class LightingData {
    [SerializeField]
    private LightData m_light;
    [SerializeField]
    private TransformData m_transformData;

    public LightData light {
        get { return m_light; }
        set { m_light = value; }
    }

    public TransformData transform {
        get { return m_transformData; }
        set { m_transformData = value; }
    }

    public LightingData() {
        light = new LightData();
        // A new instance sits at the origin with unit scale, tilted 50 degrees about X and turned
        // -30 degrees about Y.
        transform = new TransformData() { Position = Vector3.zero, EulerAngles = new Vector3(50, -30, 0), Scale = Vector3.one };
    }
}
