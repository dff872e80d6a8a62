/*
 * Voice binding property whose value records an ID with a start and end time, plus an unbind event
 * that hands that record to listeners.
 */
using UnityEngine.Events;
using PeldaRel.Properties.Core;

namespace PeldaRel.Datas
{

    class VoiceBindingData
    {
        public int ID;
        public float StartTime;
        public float EndTime;

        public VoiceBindingData(int id, float startTime, float endTime)
        {
            ID = id;
            StartTime = startTime;
            EndTime = endTime;
        }
    }
    internal class UnityUnbindEvent : UnityEvent<VoiceBindingData> { }
    class Property_VoiceBinding : Property<VoiceBindingData>
    {
        public override string PropertyName { get; }

        UnityUnbindEvent onUnbindVoice = new UnityUnbindEvent();

        public Property_VoiceBinding(string name, VoiceBindingData data)
        {
            this.PropertyName = name;
            this.Value = data;
        }

        /// <summary>
        /// The setter replaces the whole event object, dropping any listeners attached to the old
        /// one.
        /// </summary>
        public UnityUnbindEvent OnUnbindVoice { get => onUnbindVoice; set => onUnbindVoice = value; }

        /// <summary>
        /// Changing the value raises nothing here.
        /// </summary>
        public override void OnValueChanged()
        {
        }
    }

}
