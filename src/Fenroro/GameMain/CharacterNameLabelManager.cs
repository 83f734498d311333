/*
 * Creates one name label for each character registered in CharacterContainer and destroys it when
 * that character is unregistered, tracking labels by CharacterId. Both subscriptions are tied to
 * this object's lifetime through AddTo.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using Obtanix;
using UnityEngine.UI;

namespace Fenroro.GameMain {
	public class CharacterNameLabelManager : SingletonBehaviour<CharacterNameLabelManager> {

		[SerializeField]
		private CharacterNameLabel prefab;

		private Dictionary<int, CharacterNameLabel> labelDic = new Dictionary<int, CharacterNameLabel>();

		protected override void OnInitialize() {

			Debug.Log("CharacterNameLabelManager");

			CharacterContainer.Instance.Registered.Subscribe(character => {
				var l = Instantiate(prefab);
				l.transform.SetParent(this.transform, false);
				l.gameObject.SetActive(true);
				l.Initialize(character);
				// Dictionary.Add throws if a second character arrives with an id that is already
				// present.
				labelDic.Add(character.CharacterId, l);
			}).AddTo(this);

			CharacterContainer.Instance.Unregistered.Subscribe(character => {
				CharacterNameLabel l;
				if (!labelDic.TryGetValue(character.CharacterId, out l)) {
					// Unregistering a character that has no label is treated as an error.
					throw new InvalidOperationException();
				}
				// Unity's null check also catches a label whose GameObject was already destroyed
				// elsewhere.
				if (l != null) {
					Destroy(l.gameObject);
				}
				labelDic.Remove(character.CharacterId);
			}).AddTo(this);
		}
	}
}
