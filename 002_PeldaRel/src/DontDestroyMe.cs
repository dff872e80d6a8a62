/*
 * DontDestroyMe is empty; DontDestroyOnLoad keeps its GameObject across scene loads.
 */
using UnityEngine;
class DontDestroyMe : MonoBehaviour {
}
public class DontDestroyOnLoad : MonoBehaviour
{

	private void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}

}
