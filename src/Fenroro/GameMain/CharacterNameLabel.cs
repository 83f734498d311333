/*
 * Keeps a Text label showing a character's name over that character on a canvas. Initialize binds
 * the target and sets the team color, then Update projects the character's position from the
 * player camera into the canvas camera's space each frame, and blanks the text while the character
 * is behind the camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain {

	[RequireComponent(typeof(Text))]
	public class CharacterNameLabel : MonoBehaviour {

		private Text text;
		private Camera canvasCamera;

		private Character target;

		private bool isPlayer;

		private void Awake() {
			text = GetComponent<Text>();
			text.text = string.Empty;
		}

		public void Initialize(Character target) {
			this.target = target;
			// The blue team gets one fixed color, and every other team gets the other.
			text.color = target.TeamId == TeamId.Blue ? new Color(0x00/255f, 0x52/255f, 0x71/255f) : new Color(0xA3/255f, 0x00/255f, 0x00/255f);
			isPlayer = target.Equals(CharacterManager.Instance.Player);
			if (!isPlayer) {
				// Labels for characters other than the local player are half the player's label
				// size.
				text.rectTransform.sizeDelta *= 0.5f;
			}
			var canvas = this.GetComponentInParent<Canvas>();
			canvasCamera = canvas.worldCamera;
			// Places the label at once instead of waiting for the next frame.
			Update();
		}

		private void Update() {
			if (target == null) {
				return;
			}
			float zTargetPos = PlayerCamera.Instance.Camera.WorldToViewportPoint(target.transform.position).z;
			// A viewport z of zero or less means the target is at or behind the camera plane.
			if (zTargetPos <= 0) {
				text.text = string.Empty;
				return;
			}
			text.text = target.PlayerName;
			var pos = target.transform.position;
			if (!isPlayer) {
				// Other characters use their own label anchor, while the player's label sits at
				// the player's transform.
				pos = target.NameLabelPosition;
			}
			Vector3 screenPos = PlayerCamera.Instance.Camera.WorldToScreenPoint(pos);
			screenPos.z = 0;
			var worldPoint = canvasCamera.ScreenToWorldPoint(screenPos);
			transform.position = worldPoint;
		}

	}

}
