namespace CalraRio.Unity
{
    /// <summary>
    /// One step of the undo history: the target it changed, the states before and after, and the
    /// callbacks that apply either state, release the step and replace a reference in it.
    /// </summary>
    public class Record
    {
        public object Target { get; set; }

        public object NewState { get; set; }

        public object OldState { get; set; }

        private readonly UndoRedoCallback redoCallback;
        private readonly UndoRedoCallback undoCallback;
        private readonly PurgeCallback purgeCallback;
        private readonly EraseReferenceCallback eraseCallback;

        public Record(object target, object newState, object oldState,
            UndoRedoCallback redoCallback, UndoRedoCallback undoCallback,
            PurgeCallback purgeCallback, EraseReferenceCallback eraseCallback)
        {
            Target = target;
            NewState = newState;
            OldState = oldState;
            this.redoCallback = redoCallback;
            this.undoCallback = undoCallback;
            this.purgeCallback = purgeCallback;
            this.eraseCallback = eraseCallback;
        }

        /// <summary>
        /// Applies the new state; false when the callback reports failure.
        /// </summary>
        public bool Redo()
        {
            return redoCallback == null || redoCallback(this);
        }

        /// <summary>
        /// Applies the old state; false when the callback reports failure.
        /// </summary>
        public bool Undo()
        {
            return undoCallback == null || undoCallback(this);
        }

        /// <summary>
        /// Called once when the step leaves the history for good.
        /// </summary>
        public void Purge()
        {
            purgeCallback?.Invoke(this);
        }

        public bool Erase(object oldRef, object newRef)
        {
            if (eraseCallback != null)
            {
                return eraseCallback(this, oldRef, newRef);
            }
            if (ReferenceEquals(Target, oldRef))
            {
                Target = newRef;
                return true;
            }
            return false;
        }
    }
}
