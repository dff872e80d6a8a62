using UnityEngine;


/// <summary>
/// Both lifecycle methods are empty, so adding this component changes no behaviour.
/// </summary>
public class MyApplication : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
