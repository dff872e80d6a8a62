/*
 * Declares an undo/redo history contract that exposes CanUndo, CanRedo and IsRecording, with
 * events before and after undo and redo and on state changes. Records are built from redo, undo,
 * purge and erase callbacks, optionally together with a target and its new and old state. Paired
 * Begin and End calls capture member values and transform placement. Further members register
 * created or destroyed scene objects and add or destroy components.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace CalraRio.Unity
{
    public interface ITimeLineSystem
    {
        public event TimeLineEventHandler BeforeUndo;
        public event TimeLineEventHandler UndoCompleted;
        public event TimeLineEventHandler BeforeRedo;
        public event TimeLineEventHandler RedoCompleted;
        public event TimeLineEventHandler StateChanged;
        public bool Enabled
        {
            get;
            set;
        }

        public bool CanUndo { get; }

        public bool CanRedo { get; }

        public bool IsRecording { get; }

        public void BeginRecord();

        public void EndRecord();

        public void Redo();

        public void Undo();

        public void Purge();

        /// <summary>
        /// Takes an old and a new reference, the same pair an EraseReferenceCallback receives along
        /// with its record.
        /// </summary>
        public void Erase(object oldRef, object newRef);
        
        public void Store();

        public void Restore();

        public Record CreateRecord(
                    UndoRedoCallback redoCallback,
                    UndoRedoCallback undoCallback,
                    PurgeCallback purgeCallback = null,
                    EraseReferenceCallback eraseCallback = null

        );
        /// <summary>
        /// Unlike the overload above, every callback is optional here, and the target with its new
        /// and old state is supplied instead.
        /// </summary>
        public Record CreateRecord(
                    object target, 
                    object newState, object oldState,
                    UndoRedoCallback redoCallback = null,
                    UndoRedoCallback undoCallback = null,
                    PurgeCallback purgeCallback = null,
                    EraseReferenceCallback eraseCallback = null

        );

        public void RegisterCreatedObjects(params SceneObjectMono[] createdObjects);

        public void Destroys(params SceneObjectMono[] destoryedObjects);

        /// <summary>
        /// Pairs with the EndRecordValue overload that takes the same target, accessor and member
        /// arguments.
        /// </summary>
        public void BeginRecordValue(object target, MemberInfo memberInfo);

        public void BeginRecordValue(object target, object accessor, MemberInfo memberInfo);

        public void EndRecordValue(object target,MemberInfo memberInfo);
        /// <summary>
        /// The extra Action takes two objects, the same shape as the old and new references passed
        /// to Erase.
        /// </summary>
        public void EndRecordValue(object target, object accessor, MemberInfo memberInfo, Action<object,object> targetErased);

        /// <summary>
        /// Parent defaults to null and siblingIndex to -1, and the End call takes the same optional
        /// pair.
        /// </summary>
        public void BeginRecordTransform(Transform target, Transform parent = null, int siblingIndex = -1);

        public void EndRecordTransform(Transform target, Transform parent = null, int siblingIndex = -1);

        public void AddComponent(SceneObjectMono obj ,Type type);
        public void DestroyComponent(Component destroy, MemberInfo[] memberInfo);

    }
}
