/*
 * Gives a UI element hover feedback by scaling it to 110% and showing MouseHoverPanel while the
 * pointer is over it. Leaving, pressing or releasing restores the normal scale and hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnMouseHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Must be assigned, because every pointer handler toggles it.
    /// </summary>
    public GameObject MouseHoverPanel;

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1.1f;
        MouseHoverPanel.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
        MouseHoverPanel.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
        MouseHoverPanel.SetActive(false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * 1f;
        MouseHoverPanel.SetActive(false);
    }
}
