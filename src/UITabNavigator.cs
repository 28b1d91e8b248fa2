/*
 * Lets Tab move keyboard focus between UI controls. On each Tab press it follows the selected
 * control's navigation down, or up with Shift held, and falls back to the first registered
 * selectable when there is no neighbour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITabNavigator : MonoBehaviour
{
    private EventSystem system;

    // Start is called before the first frame update
    void Start()
    {
        system = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab does nothing unless a selectable control already has focus.
            if (system.currentSelectedGameObject != null && system.currentSelectedGameObject.GetComponent<Selectable>() != null)
            {
                Selectable next = null;

                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
                }
                else
                {
                    next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                }

                if (next != null)
                {
                    // Sending a click to an input field activates it for typing rather than only
                    // selecting it.
                    InputField inputfield = next.GetComponent<InputField>();
                    if (inputfield != null)
                        inputfield.OnPointerClick(new PointerEventData(system));

                    system.SetSelectedGameObject(next.gameObject);
                }
                else
                {
                    // Wraps around to the first entry of Selectable.allSelectables when the
                    // navigation chain ends.
                    next = Selectable.allSelectables[0];
                    system.SetSelectedGameObject(next.gameObject);
                }

                
            }
        }
    }

}
