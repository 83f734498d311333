/*
 * Rebuilds the character icons once the game scene is initialized, and again whenever the
 * character count changes. Each rebuild first waits for the local player to be registered and
 * initialized. Characters on the player's team use the first prefab under the ally parent, and all
 * others use the second prefab under the enemy parent. All subscriptions share one composite,
 * which is disposed on Photon disconnect or when this object is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Obtanix;
using Obtanix.Photon;
using System;
using UniRx;

namespace Fenroro.GameMain
{
	/// <summary>
	/// キャラクターアイコンを表示する
	/// </summary>
	public class CharacterIconListView : MonoBehaviour
	{
		[SerializeField]
		private CharacterIcon prefab;

		[SerializeField]
		private CharacterIcon prefab2;

		[SerializeField]
		private Transform allyIconParent;

		[SerializeField]
		private Transform enemyIconParent;

		[SerializeField]
		private Image viewport;
		[SerializeField]
		private Image viewport2;

		/// <summary>
		/// These are the icons built by the latest Refresh; each rebuild destroys them and replaces
		/// them.
		/// </summary>
		private readonly List<CharacterIcon> icons = new List<CharacterIcon>();
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		private void Awake()
		{
			GameMainScene.Instance.Initialized.Subscribe(_ =>
			{
				Refresh();
				// This subscription is made inside the Initialized handler, so count changes that
				// happen before initialization trigger no refresh.
				CharacterContainer.Instance.CountChanged.Subscribe(___ =>
				{
					Refresh();
				})
					.AddTo(disposables);
			});

			var trigger = GetComponent<PUNTrigger>() ?? gameObject.AddComponent<PUNTrigger>();
			trigger.DisconnectedFromPhoton.Subscribe(_ =>
			{
				disposables.Dispose();
			});

			disposables.AddTo(this);

			// Resets the toggle shared by every icon so that icons start closed each time this
			// view wakes.
			CharacterIcon.isOn = false;
		}

		private void Refresh()
		{
			// Each call subscribes anew to PlayerRegistered and then to the player's Initialized,
			// and the rebuild runs when that chain emits. Every call adds one more subscription to
			// disposables.
			Observable.Create<Unit>(observer =>
			{
				return CharacterManager.Instance.PlayerRegistered
					.SelectMany(_ => CharacterManager.Instance.Player.Initialized)
					.Subscribe(observer);
			})
				.Subscribe(_ =>
			{

				foreach (var icon in icons)
				{
					// A destroyed Unity object compares equal to null, so icons already removed
					// elsewhere are skipped.
					if (icon != null)
						Destroy(icon.gameObject);
				}
				icons.Clear();

				var player = CharacterManager.Instance.Player;
				// The character collection is copied into an array, so the loop works on a fixed
				// snapshot.
				var characters = CharacterContainer.Instance.Characters.ToArray();
				foreach (var c in characters)
				{
					var parent = (c.TeamId == player.TeamId) ? allyIconParent : enemyIconParent;
					var icon = Instantiate(c.TeamId == player.TeamId ? prefab : prefab2);
					icon.gameObject.SetActive(true);
					icon.transform.SetParent(parent, false);
					var sprite = SpeciesContainer.Instance.GetIcon(c.SpeciesId);
					icon.Initialize(c, sprite, c.TeamId);
					icons.Add(icon);
				}
			})
				.AddTo(disposables);
		}
		private void Update()
		{

		}
	}
}
