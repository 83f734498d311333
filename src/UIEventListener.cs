using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer down and up from the UI element to the public events so listeners can be added
/// from code.
/// </summary>
public class UIEventListener : UnityEngine.MonoBehaviour
		,IPointerDownHandler,IPointerUpHandler {

  void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
  {
	onPointerDown.Invoke (eventData);
  }

  void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
  {
	onPointerUp.Invoke (eventData);
  }

/// <summary>
/// A subclass to instantiate, as Unity declares the generic UnityEvent types abstract.
/// </summary>
public class Event<T>:UnityEngine.Events.UnityEvent<T>{}
public readonly Event<PointerEventData> onPointerDown=new Event<PointerEventData> ();
public readonly Event<PointerEventData> onPointerUp=new Event<PointerEventData> ();
}
