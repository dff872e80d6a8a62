/*
 * Every edit becomes a Record holding a target, a new state, an old state and callbacks for redo,
 * undo, purge and reference erase. Add files the record in the history, or in the open group if
 * there is one. Snapshot helpers work in pairs: BeginRecordValue or BeginRecordTransform stores
 * the state before an edit, and the matching End call compares it with the state after and records
 * only a change. Helpers for created or destroyed objects and components build records whose purge
 * callback frees what can no longer be brought back. Undo and Redo move a cursor over the list and
 * raise their Before and Completed events, then StateChanged, which Add, Purge, Store and Restore
 * also raise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CalraRio.Unity
{
    /// <summary>
    /// The editor's undo history: a list of records and a cursor. Records made while a group is
    /// open (BeginRecord..EndRecord) become one step. A new step drops the steps that were undone.
    /// </summary>
    public class UndoSystem : ITimeLineSystem
    {
        public event TimeLineEventHandler BeforeUndo;
        public event TimeLineEventHandler UndoCompleted;
        public event TimeLineEventHandler BeforeRedo;
        public event TimeLineEventHandler RedoCompleted;
        public event TimeLineEventHandler StateChanged;

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Records before the cursor are applied, and those from the cursor on are undone. For
        /// example, with 5 records and cursor 3, Undo reverts records[2] and Redo reapplies
        /// records[3].
        /// </summary>
        public bool CanUndo => Enabled && cursor > 0;

        public bool CanRedo => Enabled && cursor < records.Count;

        public bool IsRecording => group != null;

        public int Count => records.Count;

        private readonly List<Record> records = new List<Record>();
        private int cursor;
        /// <summary>
        /// This is non-null only while a group is open; records added then collect here instead of
        /// in the history.
        /// </summary>
        private List<Record> group;

        private List<Record> storedRecords;
        private int storedCursor;

        /// <summary>
        /// Values read by BeginRecordValue, keyed by accessor and member, wait here for the
        /// matching EndRecordValue, which removes the entry.
        /// </summary>
        private readonly Dictionary<(object, MemberInfo), object> valuesBefore = new Dictionary<(object, MemberInfo), object>();
        private readonly Dictionary<Transform, (Transform parent, int sibling, Vector3 position, Quaternion rotation, Vector3 scale)> transformsBefore =
            new Dictionary<Transform, (Transform, int, Vector3, Quaternion, Vector3)>();

        public void BeginRecord()
        {
            // Only the first call opens a group. Further calls join the same group, and the first
            // EndRecord closes it.
            if (group == null)
            {
                group = new List<Record>();
            }
        }

        public void EndRecord()
        {
            if (group == null)
            {
                return;
            }
            var steps = group;
            // The group is cleared before Add is called, so the collected steps go into the
            // history instead of back into the group.
            group = null;
            if (steps.Count == 0)
            {
                return;
            }
            if (steps.Count == 1)
            {
                Add(steps[0]);
                return;
            }
            // The wrapper redoes its steps in order and undoes them in reverse, so steps A, B, C
            // undo as C, B, A. The &= and |= operators do not short-circuit, so every step runs
            // even after one reports false.
            Add(new Record(steps, null, null,
                rec =>
                {
                    bool ok = true;
                    foreach (var step in steps) ok &= step.Redo();
                    return ok;
                },
                rec =>
                {
                    bool ok = true;
                    for (int i = steps.Count - 1; i >= 0; i--) ok &= steps[i].Undo();
                    return ok;
                },
                rec => steps.ForEach(step => step.Purge()),
                (rec, oldRef, newRef) =>
                {
                    bool erased = false;
                    foreach (var step in steps) erased |= step.Erase(oldRef, newRef);
                    return erased;
                }));
        }

        /// <summary>
        /// Puts a step in the history after the current position, purging the undone steps.
        /// </summary>
        public void Add(Record record)
        {
            // When the system is disabled the record is dropped. CreateRecord still returns it,
            // though, so Destroys, AddComponent and DestroyComponent still perform their edit
            // through Redo.
            if (!Enabled)
            {
                return;
            }
            if (group != null)
            {
                group.Add(record);
                return;
            }
            // Drops the undone tail from the end backwards, purging each record. For example, 5
            // records with cursor 3 purges indexes 4 and 3; the new record then makes 4 records
            // with cursor 4.
            for (int i = records.Count - 1; i >= cursor; i--)
            {
                records[i].Purge();
                records.RemoveAt(i);
            }
            records.Add(record);
            cursor = records.Count;
            StateChanged?.Invoke();
        }

        public void Undo()
        {
            if (!CanUndo)
            {
                return;
            }
            BeforeUndo?.Invoke();
            // The cursor moves first so that it points at the record being undone. The record's
            // return value is ignored.
            cursor--;
            records[cursor].Undo();
            UndoCompleted?.Invoke();
            StateChanged?.Invoke();
        }

        public void Redo()
        {
            if (!CanRedo)
            {
                return;
            }
            BeforeRedo?.Invoke();
            records[cursor].Redo();
            cursor++;
            RedoCompleted?.Invoke();
            StateChanged?.Invoke();
        }

        /// <summary>
        /// Empties the history; every step is purged.
        /// </summary>
        public void Purge()
        {
            foreach (var record in records)
            {
                record.Purge();
            }
            records.Clear();
            cursor = 0;
            // Any open group is discarded as well.
            group = null;
            StateChanged?.Invoke();
        }

        /// <summary>
        /// Passes the replacement to every record, whether applied or undone, so later undo and
        /// redo act on newRef.
        /// </summary>
        public void Erase(object oldRef, object newRef)
        {
            foreach (var record in records)
            {
                record.Erase(oldRef, newRef);
            }
        }

        /// <summary>
        /// Keeps the current history aside and starts an empty one, until Restore.
        /// </summary>
        public void Store()
        {
            // A copy is kept because records is cleared and reused. A second Store before Restore
            // replaces the kept copy.
            storedRecords = new List<Record>(records);
            storedCursor = cursor;
            records.Clear();
            cursor = 0;
            StateChanged?.Invoke();
        }

        /// <summary>
        /// Brings back the history kept by Store; the steps made since are purged.
        /// </summary>
        public void Restore()
        {
            if (storedRecords == null)
            {
                return;
            }
            foreach (var record in records)
            {
                record.Purge();
            }
            records.Clear();
            records.AddRange(storedRecords);
            cursor = storedCursor;
            storedRecords = null;
            StateChanged?.Invoke();
        }

        /// <summary>
        /// Records a step made of callbacks only; its target and both states are null.
        /// </summary>
        public Record CreateRecord(UndoRedoCallback redoCallback, UndoRedoCallback undoCallback,
            PurgeCallback purgeCallback = null, EraseReferenceCallback eraseCallback = null)
        {
            return CreateRecord(null, null, null, redoCallback, undoCallback, purgeCallback, eraseCallback);
        }

        public Record CreateRecord(object target, object newState, object oldState,
            UndoRedoCallback redoCallback = null, UndoRedoCallback undoCallback = null,
            PurgeCallback purgeCallback = null, EraseReferenceCallback eraseCallback = null)
        {
            // Creating a record does not run it; the record is only filed. Callers that need the
            // edit done call Redo on the result, as Destroys does.
            var record = new Record(target, newState, oldState, redoCallback, undoCallback, purgeCallback, eraseCallback);
            Add(record);
            return record;
        }

        /// <summary>
        /// A record whose redo applies value and whose undo applies lazy (the state before) to the
        /// target through one setter.
        /// </summary>
        public Record CreateRecord_AUTO<T, S>(T target, S value, S lazy, Func<T, S, bool> apply)
        {
            // The caller must already have applied value. For example, after setting a size from 3
            // to 5, pass value 5 and lazy 3; undo then calls apply(target, 3) and redo calls
            // apply(target, 5).
            return CreateRecord(target, value, lazy,
                rec => apply((T)rec.Target, (S)rec.NewState),
                rec => apply((T)rec.Target, (S)rec.OldState));
        }

        /// <summary>
        /// Undoing the creation hides the objects and marks them deleted; they are destroyed when
        /// the step leaves the history while still deleted.
        /// </summary>
        public void RegisterCreatedObjects(params SceneObjectMono[] createdObjects)
        {
            // NewState true and OldState false are the alive flags that redo and undo apply. The
            // objects already exist, so nothing runs now.
            CreateRecord(createdObjects, true, false,
                rec => SetAlive((SceneObjectMono[])rec.Target, true),
                rec => SetAlive((SceneObjectMono[])rec.Target, false),
                rec => DestroyDeleted((SceneObjectMono[])rec.Target));
        }

        /// <summary>
        /// The same for canvas graphics: undoing hides them as deleted, and a graphic still deleted
        /// when the step leaves the history is destroyed.
        /// </summary>
        public void RegisterCreatedObjects(params VisionGraphicBehaviour[] createdObjects)
        {
            CreateRecord(createdObjects, true, false,
                rec => SetGraphicsAlive((VisionGraphicBehaviour[])rec.Target, true),
                rec => SetGraphicsAlive((VisionGraphicBehaviour[])rec.Target, false),
                rec =>
                {
                    // A graphic is destroyed only if it is still flagged, which means its creation
                    // was undone when the record was purged. A graphic whose creation still stands
                    // is kept.
                    foreach (var graphic in (VisionGraphicBehaviour[])rec.Target)
                    {
                        if (graphic != null && graphic.MarkAsDestroyed)
                        {
                            UnityEngine.Object.Destroy(graphic.gameObject);
                        }
                    }
                });
        }

        /// <summary>
        /// This only flips MarkAsDestroyed. Unlike SetAlive, it leaves the game object active and
        /// the scene root untouched.
        /// </summary>
        private static bool SetGraphicsAlive(VisionGraphicBehaviour[] graphics, bool alive)
        {
            foreach (var graphic in graphics)
            {
                if (graphic == null) continue;
                graphic.MarkAsDestroyed = !alive;
            }
            return true;
        }

        public void Destroys(params SceneObjectMono[] destoryedObjects)
        {
            // The record is filed and then redone at once, which hides the objects. They are
            // destroyed only if the record is purged while they are still flagged, so Undo can
            // bring them back until then.
            CreateRecord(destoryedObjects, false, true,
                rec => SetAlive((SceneObjectMono[])rec.Target, false),
                rec => SetAlive((SceneObjectMono[])rec.Target, true),
                rec => DestroyDeleted((SceneObjectMono[])rec.Target)).Redo();
        }

        private static bool SetAlive(SceneObjectMono[] objects, bool alive)
        {
            foreach (var obj in objects)
            {
                if (obj == null) continue;
                obj.gameObject.SetActive(alive);
                obj.MarkAsDestroyed = !alive;
                if (alive)
                {
                    // Adds the object to, or removes it from, PeldaRelEditor.Editor.SceneRoot, in
                    // step with its active state.
                    PeldaRelEditor.Editor.SceneRoot.Add(obj);
                }
                else
                {
                    PeldaRelEditor.Editor.SceneRoot.Remove(obj);
                }
            }
            return true;
        }

        private static void DestroyDeleted(SceneObjectMono[] objects)
        {
            foreach (var obj in objects)
            {
                // Only objects that are still flagged are destroyed, so a record purged in its
                // alive state leaves its objects in the scene.
                if (obj != null && obj.MarkAsDestroyed)
                {
                    UnityEngine.Object.Destroy(obj.gameObject);
                }
            }
        }

        public void BeginRecordValue(object target, MemberInfo memberInfo)
        {
            BeginRecordValue(target, target, memberInfo);
        }

        public void BeginRecordValue(object target, object accessor, MemberInfo memberInfo)
        {
            // The value is read now. A second Begin for the same accessor and member overwrites
            // the first snapshot. Members other than fields and properties throw here.
            valuesBefore[(accessor, memberInfo)] = GetValue(accessor, memberInfo);
        }

        public void EndRecordValue(object target, MemberInfo memberInfo)
        {
            EndRecordValue(target, target, memberInfo, null);
        }

        /// <summary>
        /// Records the member's change since BeginRecordValue; nothing when it did not change.
        /// targetErased is told when a reference in the history replaces the target.
        /// </summary>
        public void EndRecordValue(object target, object accessor, MemberInfo memberInfo, Action<object, object> targetErased)
        {
            // An End without a matching Begin records nothing. Once the snapshot is found, it is
            // removed whether or not anything changed.
            if (!valuesBefore.TryGetValue((accessor, memberInfo), out var oldValue))
            {
                return;
            }
            valuesBefore.Remove((accessor, memberInfo));
            var newValue = GetValue(accessor, memberInfo);
            // object.Equals compares boxed value types by value, so setting 3 back to 3 records
            // nothing. Reference types use their own Equals.
            if (Equals(oldValue, newValue))
            {
                return;
            }
            CreateRecord(target, newValue, oldValue,
                rec => SetValue(accessor, memberInfo, rec.NewState),
                rec => SetValue(accessor, memberInfo, rec.OldState),
                null,
                (rec, oldRef, newRef) =>
                {
                    // Only a record whose target is oldRef gets retargeted; targetErased lets the
                    // caller follow the same swap.
                    if (!ReferenceEquals(rec.Target, oldRef)) return false;
                    rec.Target = newRef;
                    targetErased?.Invoke(oldRef, newRef);
                    return true;
                });
        }

        private static object GetValue(object accessor, MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field: return field.GetValue(accessor);
                case PropertyInfo property: return property.GetValue(accessor);
                default: throw new ArgumentException("Only fields and properties can be recorded.", nameof(member));
            }
        }

        private static bool SetValue(object accessor, MemberInfo member, object value)
        {
            switch (member)
            {
                case FieldInfo field: field.SetValue(accessor, value); return true;
                case PropertyInfo property: property.SetValue(accessor, value); return true;
                default: return false;
            }
        }

        public void BeginRecordTransform(Transform target, Transform parent = null, int siblingIndex = -1)
        {
            // Parent and sibling index come from the caller, not from target. Leaving them as null
            // and -1 records only the local pose.
            transformsBefore[target] = (parent, siblingIndex, target.localPosition, target.localRotation, target.localScale);
        }

        /// <summary>
        /// Records the parent, place among siblings and local pose given at BeginRecordTransform
        /// against those given here.
        /// </summary>
        public void EndRecordTransform(Transform target, Transform parent = null, int siblingIndex = -1)
        {
            if (!transformsBefore.TryGetValue(target, out var before))
            {
                return;
            }
            transformsBefore.Remove(target);
            var after = (parent, siblingIndex, target.localPosition, target.localRotation, target.localScale);
            // Tuples compare element by element, so any differing part, including the given parent
            // or index, produces a record.
            if (before.Equals(after))
            {
                return;
            }
            CreateRecord(target, after, before,
                rec => ApplyTransform((Transform)rec.Target, ((Transform, int, Vector3, Quaternion, Vector3))rec.NewState),
                rec => ApplyTransform((Transform)rec.Target, ((Transform, int, Vector3, Quaternion, Vector3))rec.OldState));
        }

        private static bool ApplyTransform(Transform target, (Transform parent, int sibling, Vector3 position, Quaternion rotation, Vector3 scale) state)
        {
            // A null parent or a negative index means the state names none, so the current parent
            // or sibling order stays. SetParent with false keeps the local values, which are then
            // overwritten anyway.
            if (state.parent != null)
            {
                target.SetParent(state.parent, false);
            }
            if (state.sibling >= 0)
            {
                target.SetSiblingIndex(state.sibling);
            }
            target.localPosition = state.position;
            target.localRotation = state.rotation;
            target.localScale = state.scale;
            return true;
        }

        public void AddComponent(SceneObjectMono obj, Type type)
        {
            // NewState holds the component type. The record is filed and then redone at once,
            // which adds the component.
            CreateRecord(obj, type, null,
                rec =>
                {
                    ((SceneObjectMono)rec.Target).gameObject.AddComponent((Type)rec.NewState);
                    return true;
                },
                rec =>
                {
                    // Undo looks the component up by type on the target's game object and destroys
                    // it.
                    var component = ((SceneObjectMono)rec.Target).GetComponent((Type)rec.NewState);
                    if (component != null) UnityEngine.Object.Destroy(component);
                    return true;
                }).Redo();
        }

        /// <summary>
        /// Destroys the component; undo adds one of the same type back with the values of the
        /// given members.
        /// </summary>
        public void DestroyComponent(Component destroy, MemberInfo[] memberInfo)
        {
            var owner = destroy.gameObject;
            var type = destroy.GetType();
            // Member values are read before the component is destroyed, because undo rebuilds from
            // them. For example, two members give a two-slot array, restored by index.
            var values = new object[memberInfo.Length];
            for (int i = 0; i < memberInfo.Length; i++)
            {
                values[i] = GetValue(destroy, memberInfo[i]);
            }
            CreateRecord(destroy, null, values,
                rec =>
                {
                    // Redo looks the component up by type on the captured owner instead of using
                    // destroy, so it still finds the component after an undo has replaced it.
                    var component = owner.GetComponent(type);
                    if (component != null) UnityEngine.Object.Destroy(component);
                    return true;
                },
                rec =>
                {
                    var component = owner.AddComponent(type);
                    for (int i = 0; i < memberInfo.Length; i++)
                    {
                        SetValue(component, memberInfo[i], values[i]);
                    }
                    // The new component becomes the record's target, so Erase matches the live
                    // component instead of the destroyed original.
                    rec.Target = component;
                    return true;
                }).Redo();
        }
    }
}
