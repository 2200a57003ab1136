/*
 * Replaces ScrollRect on the credits list so that any drag stops MenusScript's automatic
 * scrolling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollCredits : ScrollRect {
    
    public override void OnDrag(PointerEventData eventData) 
	{
        base.OnDrag(eventData);

        GameObject.Find("CameraMenu").GetComponent<MenusScript>().ScrollDragged();
	}
}
