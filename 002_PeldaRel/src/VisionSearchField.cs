/*
 * Relays a text field and a button as string events: each text change goes to OnKeyWordChanged,
 * and both finishing an edit and clicking the button send the keyword to OnKeywordSubmit, so one
 * entry can submit twice.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class VisionSearchField:MonoBehaviour
{
    public InputField keywordField;
    public Button submitButton;
    public UnityStringEvent OnKeyWordChanged = new UnityStringEvent();
    public UnityStringEvent OnKeywordSubmit = new UnityStringEvent();
    public string Keyword {
        get{
            return keywordField.text;
        }
    }

    /// <summary>
    /// Listeners are attached only here, so field or button events before Start are not relayed.
    /// </summary>
    private void Start(){
        keywordField.onValueChanged.AddListener(kwvalueChanged);
        keywordField.onEndEdit.AddListener(kwvalueSubmit);
        submitButton.onClick.AddListener(submitBtnClicked);
    }

    /// <summary>
    /// If the text was non-empty, clearing raises onValueChanged, which sends an empty string to
    /// OnKeyWordChanged.
    /// </summary>
    public void Clear(){
        keywordField.text = "";
    }

    private void submitBtnClicked()
    {
        submitValue(keywordField.text);
    }

    private void kwvalueSubmit(string keyword)
    {
        submitValue(keyword);
    }

    private void kwvalueChanged(string keyword)
    {
        OnKeyWordChanged?.Invoke(keyword);
    }

    private void submitValue(string val){
        OnKeywordSubmit?.Invoke(val);
    }
}
