/*
 * Wraps one public, writable name string, set through the constructor.
 */
namespace PeldaRel.UI.TTS {
    public class ToggleData {
        public string name;
        
        public ToggleData(string name) {
            this.name = name;
        }
    }
}
