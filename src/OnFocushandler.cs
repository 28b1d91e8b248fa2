using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs an InputField on the same object.
/// </summary>
public class OnFocushandler : MonoBehaviour
{
    private void OnEnable()
    {
        // Runs on every enable, so earlier text never remains.
        GetComponent<InputField>().text = "";//reset text on opening
    }
}
