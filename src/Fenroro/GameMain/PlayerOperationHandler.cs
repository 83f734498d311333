/*
 * Turns input into actions for the local player's character. Once the game scene is initialized,
 * it wires terrain clicks, lock-on icon taps, view toggles and player state changes to handlers,
 * then polls the virtual stick and keyboard every frame. Click-to-move and lock-on act only when
 * OptionSetting.ControlType is 1, and the stick is read only when it is 0. Lock-on and destination
 * are exclusive: setting one clears the other, and stopping or ceasing to move clears both
 * effects.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using BriteVia;
using Fenroro.GameMain.CharacterComponent;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Fenroro.GameMain
{
	/// <summary>
	/// プレイヤー操作を処理するスクリプト
	/// </summary>
	public class PlayerOperationHandler : MonoBehaviour
	{
		[SerializeField]
		private GameView view;

		[SerializeField]
		private WorldView worldView;

		[SerializeField]
		private ChatLogView chatLogView;

		[SerializeField]
		private LayerMask destinationRaycastMask;

		/// <summary>
		/// While this is set, OnUpdate re-sends the target's position as the destination every
		/// frame, so the player keeps chasing a moving target.
		/// </summary>
		private Transform currentLockonTarget;

		/// <summary>
		/// Player is looked up on every access, so it is valid only after CharacterManager has
		/// registered a player.
		/// </summary>
		private Character Player { get { return CharacterManager.Instance.Player; } }
		private CharacterModel PlayerModel { get { return Player.Model; } }


		private void Awake()
		{
			// Handlers are wired only after scene initialization because they reach into Player
			// and other singletons.
			GameMainScene.Instance.Initialized.Subscribe(_ =>
			{
				RegisterEvents();
			})
				.AddTo(this);

		}

		private void LockOn(Transform target)
		{
			if (OptionSetting.ControlType != 1) return;
			currentLockonTarget = target;
			PlayerModel.MoveTo(currentLockonTarget.position);

			LockonEffectController.Instance.Show(target);
			PlayerDestinationEffectController.Instance.Hide();
			GameSoundManager.Instance.PlaySE(GameSEId.Lockon);
		}

		private void MoveToDestination(Vector3 position)
		{
			if (OptionSetting.ControlType != 1) return;
			PlayerModel.MoveTo(position);
			GameSoundManager.Instance.PlaySE(GameSEId.SetPlayerDestination);
			PlayerDestinationEffectController.Instance.Show(position);

			// Choosing a ground point ends any lock-on, so OnUpdate stops steering toward the old
			// target.
			currentLockonTarget = null;
			LockonEffectController.Instance.Hide();
		}

		private void ClearDestinationEffect()
		{
			PlayerDestinationEffectController.Instance.Hide();
			LockonEffectController.Instance.Hide();
			currentLockonTarget = null;
		}

		private void SendChatMessage(string message)
		{
			chatLogView.AddMessage(message);
		}

		private void SetDash(bool value)
		{
			PlayerModel.SetDash(value);
		}

		private void SetHoldOn(bool value)
		{
			PlayerModel.SetHoldOn(value);
		}

		private void Stop()
		{
			PlayerModel.Stop();
			ClearDestinationEffect();
		}

		private void RegisterEvents()
		{
			worldView.Clicked.AddListener(eventData =>
			{
				var playerCam = PlayerCamera.Instance.Camera;
				var ray = playerCam.ScreenPointToRay(eventData.position);

				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, float.PositiveInfinity, destinationRaycastMask))
				{
					bool isSuccess = true;
					
					// If the hit face points along the ray (dot >= 0, e.g. a back face), the ray
					// is cast again from just past the hit point so the next surface counts. If
					// that second cast misses, nothing moves.
					if ( Vector3.Dot( ray.direction, hit.normal ) >= 0 ) {
						ray.origin = hit.point + ray.direction * 0.001f;
						isSuccess = Physics.Raycast( ray, out hit, float.PositiveInfinity, destinationRaycastMask );
					}
					
					// Only hits on the Terrain layer set a destination. Other layers in the mask
					// still catch the ray but move nothing.
					if ( isSuccess && hit.transform.gameObject.layer == LayerMask.NameToLayer( "Terrain" ) ) {
						MoveToDestination( hit.point );
					}
				}
			});

			LockonTargetIconManager.Instance.Lockon.AddListener(target => LockOn(target.transform));

			// The effects are cleared only on the change from moving to not moving, such as on
			// arrival.
			Player.StateChanged.AddListener((old, current) => {
				if ( old.IsMoving() && !current.IsMoving() ) {
					ClearDestinationEffect();
				}
			});

			view.ChatSend.AddListener(SendChatMessage);
			view.IsRushChanged.AddListener(v => SetDash(v));
			view.IsHoldonChanged.AddListener(v => SetHoldOn(v));
			// Only true stops the player; a false value is ignored.
			view.IsStopChanged.AddListener(v => { if (v) Stop(); });
			

			this.UpdateAsObservable().Subscribe(_ =>
			{
				OnUpdate();
			})
				.AddTo(this);

		}

		private void HandleKeyboardEvents()
		{
			// Shortcuts are ignored while chat input has focus, so typing Z, X or C does not
			// trigger actions.
			if (view.IsChatInputFocused) return;
			HandleKeyboardEvent(KeyCode.Z, () => SetDash(true), () => SetDash(false));
			HandleKeyboardEvent(KeyCode.X, () => SetHoldOn(true), () => SetHoldOn(false));
			HandleKeyboardEvent(KeyCode.C, () => Stop());
		}

		/// <summary>
		/// アクションのショートカットを処理する。
		/// </summary>
		/// <param name="code">受け付けるキーコード</param>
		/// <param name="onDown">キーが押されたときに実行する処理</param>
		/// <param name="onUp">キーが離されたときに実行する処理</param>
		/// <param name="onPressing">キーが押され続けているときに実行する処理</param>
		private void HandleKeyboardEvent(KeyCode code, System.Action onDown = null, System.Action onUp = null, System.Action onPressing = null)
		{
			// The three checks are independent, so on the first frame of a press both onDown and
			// onPressing can run.
			if (onDown != null && Input.GetKeyDown(code))
			{
				onDown();
			}

			if (onUp != null && Input.GetKeyUp(code))
			{
				onUp();
			}

			if (onPressing != null && Input.GetKey(code))
			{
				onPressing();
			}
		}

		private void OnUpdate()
		{
			var status = Player.Status;
			// Both bars are given as current divided by maximum, e.g. 30 health of 60 gives 0.5.
			view.HealthValue = status.Health / status.MaxHealth;
			view.HoldonValue = status.HoldOnPower / status.MaxHoldOnPower;

			if (currentLockonTarget != null)
			{
				PlayerModel.SetDestination(currentLockonTarget.position);
			}

		    if (OptionSetting.ControlType == 0)
		    {
		        var axis = VirtualController.AxisLeft;
		        // A dead zone of 0.1 applies on each axis. Smaller stick input counts as released.
		        if (Mathf.Abs(axis.x) > 0.1f || Mathf.Abs(axis.y) > 0.1f )
		        {
		            // The camera's forward is flattened onto the ground plane and renormalized, so
		            // camera tilt does not shorten forward movement.
		            var v = Vector3.Scale(PlayerCamera.Instance.transform.forward, new Vector3(1,0,1)).normalized;
		            // The offset combines the flattened forward, scaled by the negated stick y,
		            // with the camera's right, scaled by stick x. The move target is the player's
		            // position plus this offset, so it is recomputed every frame.
		            var acceleration = v * -axis.y  + PlayerCamera.Instance.transform.right * axis.x;
                    PlayerModel.MoveTo(Player.transform.localPosition + acceleration);
                    // Dash turns on when either axis passes 0.9: (0.95, 0) dashes, while (0.6,
                    // 0.6) does not.
                    SetDash(Mathf.Abs(axis.x) > 0.9f || Mathf.Abs(axis.y) > 0.9f);
                }
                else
                {
                    // In stick mode, every frame spent inside the dead zone calls Stop.
                    PlayerModel.Stop();
                }
            }

			HandleKeyboardEvents();
        }
	}
}
