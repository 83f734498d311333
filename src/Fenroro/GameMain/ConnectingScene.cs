/*
 * Drives the connection step before a match. It names the local player, sets Photon offline mode
 * from GameManager, and, when online and not already in a room, connects and joins a random room.
 * After that, the master client loads one of five stage scenes at random while other clients pause
 * incoming messages. Every client then turns on scene syncing and stops the BGM. Any error along
 * the chain is logged and sends the player back to the SelectCharacter scene.
 */
using System;
using System.Collections;
using Fenroro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HeyPhoton = Obtanix.Photon;

namespace Fenroro.GameMain
{
public class ConnectingScene : MonoBehaviour
{
    [SerializeField]
    MessageBox messageBox;

	void Start()
	{
        messageBox.Hide();

		// プレイヤー名を指定する。
        PhotonNetwork.playerName = CommonSetting.PlayerName;
		
        // シーン側でのロードを指示する。
        PhotonNetwork.automaticallySyncScene = false;

        HeyPhoton.PhotonProxy.OfflineMode = GameManager.Instance.IsOffline;

        Observable
            .ReturnUnit()
            .SelectMany(___ =>
            {
                // Offline mode skips connecting and joining entirely and goes straight to the
                // scene step.
                if (HeyPhoton.PhotonProxy.OfflineMode)
                {
                    return Observable.ReturnUnit();
                }

                if (PhotonNetwork.inRoom)
                {
                    // すでにルーム済みである(普通はありえない)。
                    Debug.Log("### Already Joined In Room");
                    return Observable.ReturnUnit();
                }
                else
                {
                    // サーバーに接続してランダムなルームに参加する。
                    return HeyPhoton.PUN.Connect()
                        .SelectMany(_ =>
                        {
                            Debug.Log("### Try Join Room");
                            return HeyPhoton.PUN.JoinRandomRoom();
                        });
                }
            })
            .SelectMany(_ =>
            {
                if (PhotonNetwork.isMasterClient)
                {
                    // マスタクライアントはシーン移行する。
                    var stages = new[]{"GameMain0","GameMain1","GameMain2","GameMain3","GameMain4"};
                    var nextStage = stages[UnityEngine.Random.Range(0, stages.Length)];

                    PhotonNetwork.LoadLevel(nextStage);
                }
                else
                {
                    // クライアントはメッセージキューを一時停止する。
                    PhotonNetwork.isMessageQueueRunning = false;
                }
                // Scene syncing is enabled here for every client, after the master has started its
                // own load.
                PhotonNetwork.automaticallySyncScene = true;

                GameManager.Instance.SetBgm(false);
                return Observable.ReturnUnit();
            })
            // A client's paused queue stays paused until the stage's GameMainScene.Start resumes it.
            .Subscribe(_ => { if (PhotonNetwork.isMasterClient) { PhotonNetwork.isMessageQueueRunning = true; } }, ex =>
            {
                Debug.LogError(ex);
                SceneManager.LoadScene("SelectCharacter");
            });
	}

    /// <summary>
    /// Coroutine that yields once per frame until the async operation reports done.
    /// </summary>
    IEnumerator WaitForDone(AsyncOperation operation)
    {
        while (!operation.isDone)
        {
            yield return null;
        }
    }

    [System.Serializable]
    class MessageBox
    {
        [SerializeField]
        Text text;

        [SerializeField]
        Button button;
        
        [SerializeField]
        GameObject root;

        /// <summary>
        /// Each subscription shows the box with the message and emits once per button click.
        /// Disposing the subscription stops listening but leaves the box visible.
        /// </summary>
        public IObservable<Unit> Show(string message)
        {
            return Observable.Create<Unit>(observer =>
            {
                root.SetActive(true);
                text.text = message;

                return button.OnClickAsObservable()
                    .Subscribe(observer);
            });
        }

        public void Hide()
        {
            root.SetActive(false);
        }
    }
}
}
