/*
 * Shows one message at a time in a UGUI Text component, coloured by severity. Each call replaces
 * the previous text instead of appending to it.
 */
using UnityEngine;
using UnityEngine.UI;
namespace PeldaRel.Common
{
    public class UguiTextLogger : MonoBehaviour
    {
        [SerializeField]
        Text text;
        [SerializeField]
        private Color defColor = Color.gray;
        [SerializeField]
        private Color warmingColor = Color.yellow;
        [SerializeField]
        private Color errorColor = Color.red;
        public void Log(object obj)
        {
            logObj(obj, defColor);
        }
        public void LogWarming(object log)
        {
            logObj(log, warmingColor);
        }
        public void LogError(object log)
        {
            logObj(log, errorColor);
        }
        public void LogCustom(object log, Color c)
        {
            logObj(log, c);
        }
        private void logObj(object log, Color c)
        {
            // The text field must be assigned in the Inspector, and log must not be null because
            // ToString is called on it.
            text.color = c;
            text.text = log.ToString();
        }
    }
}
