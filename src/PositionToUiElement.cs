/*
 * Each frame, places this object at the target element's position, converted through Camera.main,
 * whenever that position has moved.
 */
using UnityEngine;

public class PositionToUiElement : MonoBehaviour 
{
    [SerializeField]
    private RectTransform targetElement;

    private Vector3 _prevPosition;

    private void OnEnable()
    {
        UpdatePosition();
    }

    private void Update()
    {
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        // _prevPosition starts at zero, so a target exactly at the origin is skipped on the first
        // call.
        if (targetElement.transform.position == _prevPosition)
        {
            return;
        }

        Vector3 pos = Camera.main.ViewportToWorldPoint(targetElement.transform.position);
        transform.position = Camera.main.WorldToViewportPoint(pos);

        _prevPosition = targetElement.transform.position;
    }
}
