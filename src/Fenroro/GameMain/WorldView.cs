/*
 * Turns EventSystem pointer and drag callbacks on this object into five GameEvent notifications. A
 * dragging flag ensures that a press released after a drag raises no Clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenroro.GameMain
{
	public class WorldView : MonoBehaviour
		, IPointerDownHandler
		, IPointerUpHandler
		, IDragHandler
		, IBeginDragHandler
		, IEndDragHandler
	{
		bool pressing;
		bool dragging;
		
		/// <summary>
		/// Each event passes on the raw PointerEventData. Pressed fires on every press, while
		/// Clicked fires only on a release that did not follow a drag.
		/// </summary>
		public readonly GameEvent<PointerEventData> Pressed = new GameEvent<PointerEventData> ();
		public readonly GameEvent<PointerEventData> Clicked = new GameEvent<PointerEventData> ();
		public readonly GameEvent<PointerEventData> DragBegin = new GameEvent<PointerEventData> ();
		public readonly GameEvent<PointerEventData> Dragging = new GameEvent<PointerEventData> ();
		public readonly GameEvent<PointerEventData> DragEnd = new GameEvent<PointerEventData> ();

		void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
		{
			pressing = true;
			Pressed.Invoke (eventData);
		}

		void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
		{
			// OnPointerUp arrives before OnEndDrag, so after a drag dragging is still set here and
			// no click is raised.
			if (!dragging) 
			{
				Clicked.Invoke (eventData);
			}

			pressing = false;
			dragging = false;
		}

		void IBeginDragHandler.OnBeginDrag (PointerEventData eventData)
		{
			// Set here and cleared by OnPointerUp or OnEndDrag, whichever comes first. Its only
			// use is to gate Clicked.
			dragging = true;
			DragBegin.Invoke (eventData);
		}

		void IDragHandler.OnDrag (PointerEventData eventData)
		{
			Dragging.Invoke (eventData);
		}

		void IEndDragHandler.OnEndDrag (PointerEventData eventData)
		{
			dragging = false;
			DragEnd.Invoke (eventData);
		}
	}
}
