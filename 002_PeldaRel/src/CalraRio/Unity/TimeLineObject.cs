/*
 * Timeline UI element that can be soft-deleted. Marking it as destroyed flags it and every
 * TimeLineObject below it in the transform tree, then deactivates its GameObject. GetChildren
 * lists the direct children and skips flagged ones by default.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

namespace CalraRio.Unity
{
    public class TimeLineObject : UIBehaviour
    {
        public Vector2 ScreenPosition { get { return PeldaRelEditor.Editor.CameraModule.EditorCamera.WorldToScreenPoint(transform.position); } }
        public bool Interatable { get { return this != null && gameObject && !MarkAsDestroyed; } }
        private bool m_markAsDestroyed = false;
        public bool MarkAsDestroyed
        {
            get => m_markAsDestroyed;
            set
            {
                // Proceeds only when activeInHierarchy equals value, e.g. true on an active object
                // or false on an inactive one; other requests are ignored.
                if (gameObject.activeInHierarchy == value)
                {
                    SetMarkAsDestroyed(this, value);
                    gameObject.SetActive(!m_markAsDestroyed);
                }
            }
        }
        private void SetMarkAsDestroyed(TimeLineObject obj, bool value)
        {
            obj.m_markAsDestroyed = value;
            // Includes flagged children so that unmarking reaches them; descent stops at any child
            // Transform without a TimeLineObject.
            foreach (var child in obj.GetChildren(true))
            {
                SetMarkAsDestroyed(child, value);
            }
        }
        public List<TimeLineObject> GetChildren(bool includeDestroyed = false)
        {
            List<TimeLineObject> list = new List<TimeLineObject>();
            foreach (Transform child in transform)
            {
                var comp = child.GetComponent<TimeLineObject>();
                if (comp != null)
                    if (includeDestroyed || !comp.MarkAsDestroyed)
                        list.Add(comp);
            }
            return list;
        }
    }
}
