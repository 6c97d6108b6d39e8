/*
 * Connects one board tile's pointer events to BoardLogic. SetButton stores the tile position and
 * adds pointer-down, enter, exit and begin-drag entries to the EventTrigger on the same object,
 * and each entry forwards this tile's transform to a BoardLogic handler. Presses and drags are
 * forwarded only for the left button. Hovering is reported as a drag or as a plain enter,
 * depending on whether the pointer is dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TileButton : MonoBehaviour {
    public Vector2 tilePos{
        get; private set;
    }

	// Use this for initialization
	void Start () {

	}

    /// <summary>
    /// Appends entries on each call, so calling it twice makes every handler fire twice; it needs
    /// an EventTrigger component on the same object.
    /// </summary>
    public void SetButton( Vector2 pos ){
        this.tilePos = pos;
        EventTrigger trigger = GetComponent<EventTrigger>();

        EventTrigger.Entry entryDownL = new EventTrigger.Entry();
        entryDownL.eventID = EventTriggerType.PointerDown;
        entryDownL.callback.AddListener(
            (data) => { this.ButtonPressed((PointerEventData)data); });

        EventTrigger.Entry entryEnter = new EventTrigger.Entry();
        entryEnter.eventID = EventTriggerType.PointerEnter;
        entryEnter.callback.AddListener(
            (data) => { this.CursorEnter((PointerEventData)data); });

        EventTrigger.Entry entryExit = new EventTrigger.Entry();
        entryExit.eventID = EventTriggerType.PointerExit;
        entryExit.callback.AddListener(
            (data) => { this.CursorExit((PointerEventData)data); });

		EventTrigger.Entry entryDrag = new EventTrigger.Entry ();
		entryDrag.eventID = EventTriggerType.BeginDrag;
		entryDrag.callback.AddListener(
			(data) => { this.ButtonDragged((PointerEventData)data) ;});

        trigger.triggers.Add(entryDownL);
        trigger.triggers.Add(entryEnter);
        trigger.triggers.Add(entryExit);
		trigger.triggers.Add(entryDrag);
    }

    public void ButtonPressed(PointerEventData data){
        if ( data.button == PointerEventData.InputButton.Left ) {
            BoardLogic.Instance.ProcessPressedButton( transform, false );
        }
    }

    public void ButtonUp(PointerEventData data){
        if ( data.button == PointerEventData.InputButton.Left ) {
            BoardLogic.Instance.ProcessUpButton( transform );
        }
    }


	/// <summary>
	/// Goes to the same handler as a press, with true marking that the press began as a drag.
	/// </summary>
	public void ButtonDragged(PointerEventData data){
		if ( data.button == PointerEventData.InputButton.Left ) {
			BoardLogic.Instance.ProcessPressedButton( transform, true );
		}
	}

    public void CursorEnter( PointerEventData data ){
        if ( data.dragging ) {
            BoardLogic.Instance.ProcessDragTile( transform );
        } 
        else {
            BoardLogic.Instance.ProcessEnterTile( transform );
        }
    }

    public void CursorExit( PointerEventData data ){
        BoardLogic.Instance.ProcessExitTile( transform );
    }
}
