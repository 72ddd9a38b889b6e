using CalvoRix;
using CalvoRix.Networking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register page: only supports closing itself.
/// </summary>
public class GHRegisterAcct : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void CloseRegisterPage()
    {
        Destroy (gameObject);
    }
}
