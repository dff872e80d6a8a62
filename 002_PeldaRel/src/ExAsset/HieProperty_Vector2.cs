/*
 * Vector2 property that adds a drag sensitivity for its number fields and an optional reset
 * action.
 */
using System;
using UnityEngine;

namespace ExAsset
{

    
    public class HieProperty_Vector2 : Property<Vector2>
    {
        /// <summary>
        /// The drawer copies this value into both the x and y fields.
        /// </summary>
        public float DragSensortive { get; set; } = 1.23f;
        public Action OnResetClick;
        public override string PropertyType => "vector2";
    }
}
