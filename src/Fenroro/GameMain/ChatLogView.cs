/*
 * Shows a networked chat log. AddMessage sends the text by RPC to all clients, and on each client
 * Send builds a row from the prefab with the sender's name and the message, makes it the first
 * child, and destroys the oldest row once there are more than max. Layout stacks the message texts
 * downward, newest first.
 */
using System.Collections.Generic;
using System.Linq;
using Obtanix;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

namespace Fenroro.GameMain {
	[RequireComponent(typeof(PhotonView))]
	public class ChatLogView : MonoBehaviour {

		[SerializeField]
		private GameObject prefab;

		private readonly Queue<Text> texts = new Queue<Text>();

		private RectTransform rt;

		[SerializeField]
		private int max = 20;

		private PhotonView photonView;

		private CanvasGroup canvasGroup;

		private bool layout;

		private void Awake() {
			rt = GetComponent<RectTransform>();
			photonView = GetComponent<PhotonView>();
			// No attribute requires a CanvasGroup, so SetVisible depends on one being on this
			// object.
			canvasGroup = GetComponent<CanvasGroup>();
		}

		public void AddMessage(string message) {
			photonView.RPC(Send, message, PhotonTargets.All);
		}

		public void SetVisible(bool visible) {
			canvasGroup.alpha = visible ? 1 : 0;
		}

		[PunRPC]
		private void Send(string message, PhotonMessageInfo mi) {

			// 送信者の名前
			var sender = "anonymous";
			// Falls back to "anonymous" when the sending player has no name set.
			if (!string.IsNullOrEmpty(mi.sender.name)) {
				sender = mi.sender.name;
			}
			var trans = Instantiate(prefab).transform;
			var mtext = trans.FindChild("Text").GetComponent<Text>();
			var nameText = trans.FindChild("Name").GetComponent<Text>();

			trans.gameObject.SetActive(true);
			nameText.text = sender;
			mtext.text = message;
			trans.SetParent(transform, false);
			// Index 0 makes the newest row the first child.
			trans.SetSiblingIndex(0);

			texts.Enqueue(mtext);
			if (texts.Count > max) {
				// The queue holds each message's Text, whose parent is the row root. With max 20,
				// the 21st message destroys the first message's row.
				Destroy(texts.Dequeue().transform.parent.gameObject);
			}

		}

		private IEnumerator LayoutRoutine() {
			yield return new WaitForEndOfFrame();
			Layout();
		}

		private void Layout() {
			float y = 0;
			// The queue runs from oldest to newest, so Reverse puts the newest at y 0 and places
			// each older text below by the height of the one before it.
			foreach (var text in texts.Reverse()) {
				text.rectTransform.localPosition = new Vector2(text.rectTransform.localPosition.x, y);
				var size = text.rectTransform.rect.size;
				y -= size.y;
			}
		}

	}

}
