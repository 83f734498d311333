/*
 * Shows the end-of-match result screen. Run uses the winning team to pick the win or lose
 * background, music and animation, and computes the points earned. It credits those points to the
 * stored player profile and, when online, uploads the score. It then counts down ten seconds on
 * the timer label. The win and lose animations run as separate coroutines on this component while
 * Run's countdown proceeds.
 */
using System.Collections;
using System.Linq;
using Obtanix;
using Obtanix.Photon;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain
{
    public class ResultView : MonoBehaviour
    {
        [SerializeField]
        private GameObject winBG;
        [SerializeField]
        private GameObject loseBG;
        [SerializeField] TimerLabel timerLabel;
        [SerializeField] Text point;
        [SerializeField] Text point2;
        [SerializeField] GameObject winAnime;
        [SerializeField] GameObject[] winEffect;
        [SerializeField] GameObject loseEffect;
        [SerializeField] GameObject loseEffect2;

        private GameManager gmanager;

        void Awake()
        {
            // gmanager stays null when no GameManager instance exists, and the score bookkeeping
            // further down is then skipped entirely.
            if (SingletonBehaviour<GameManager>.HasInstance)
            {
                gmanager = SingletonBehaviour<GameManager>.Instance;
            }
        }

        public IEnumerator Run(TeamId winTeamId,bool isShooter)
        {
            var points = 0;
		// ポイント
			var bgm = GameBgmId.Lose;
            var player = SingletonBehaviour<CharacterManager>.Instance.Player;
            var characters = SingletonBehaviour<CharacterContainer>.Instance.Characters.ToArray();
            // Both counts include every character in the container, and the player is counted
            // among the allies.
            var enemyCount = characters.Where(x => x.TeamId != player.TeamId).Count();
            var allyCount = characters.Where(x => x.TeamId == player.TeamId).Count();

            if(winTeamId==player.TeamId)
            {
                winBG.SetActive(true);
                loseBG.SetActive(false);
                bgm = GameBgmId.Win;
                // Points scale with how outnumbered the player's team was. For example, 4 enemies
                // against 3 allies gives 15*4/3 = 20 for a shooter and 5*4/3 ≈ 6.67, rounded to 7,
                // otherwise. A loss leaves points at 0.
                if (isShooter)
                {
                    points = Mathf.RoundToInt(15f * enemyCount / allyCount);
                }
                else
                {
                    points = Mathf.RoundToInt(5f * enemyCount / allyCount);
                }
                StartCoroutine(WinAnimation());
            }
            else
            {
                winBG.SetActive(false);
                loseBG.SetActive(true);
                StartCoroutine(LoseAnimation());
            }
            SingletonBehaviour<GameSoundManager>.Instance.PlayBGM(bgm, false);
            point.text = points.ToString();
            point2.text = points.ToString();
            if(gmanager!=null)
            {
                if(gmanager.PlayerInformation.PlayerName!=null)
                {
                    // Replaces PlayerInformation with a new PlayerInfo that keeps the same name
                    // and country and raises the total by this match's points.
                    gmanager.PlayerInformation = new PlayerInfo(gmanager.PlayerInformation.PlayerName, gmanager.PlayerInformation.CountryName, gmanager.PlayerInformation.Points + points);
                    if(!PhotonProxy.OfflineMode)
                    {
                        // The upload coroutine starts when the observable is subscribed, and the
                        // subscription is not kept. Run therefore moves on without waiting for the
                        // upload to finish.
                        Observable.FromCoroutine(() => PhpFunctions.SetScoreRoutine(gmanager.PlayerInformation,isShooter)).Subscribe();

                    }
                }
            }

            // Run finishes only after the ten-second countdown, while the animation coroutines
            // started above keep running on their own.
            yield return TimerRoutine(10f);
        }

        /// <summary>
        /// Counts down by each frame's delta and labels the remaining time every frame. It ends by
        /// showing 0 so the label never stops on a leftover fraction.
        /// </summary>
        IEnumerator TimerRoutine(float time)
        {
            while (time > 0f)
            {
                timerLabel.SetTime(time);
                yield return null;
                time -= Time.deltaTime;
            }

            timerLabel.SetTime(0f);
        }
        
        /// <summary>
        /// Spins winAnime at 60 degrees per second and flashes the two winEffect objects in turn.
        /// This loop has no exit, so it runs for as long as this component's coroutines do.
        /// </summary>
        IEnumerator WinAnimation()
        {
            var timer = 0f;
            var index = 0;
            while(true)
            {
                var la=winAnime.transform.localRotation.eulerAngles;
                la -= new Vector3(0f, 0f, 60f * Time.deltaTime);
                winAnime.transform.localRotation = Quaternion.Euler(la);
              
                // Timing within each 0.6-second cycle: on the frame where timer is 0, one effect
                // is shown and index flips. Once timer passes 0.3, both effects are hidden. Past
                // 0.6, timer resets, so the next frame shows the other effect.
                if (timer <= 0f)
                {
                    winEffect[index].SetActive(true);
                    index = index == 0 ? 1 : 0; 
                }
                else if(timer > 0.3f)
                {
                    winEffect[0].SetActive(false);
                    winEffect[1].SetActive(false);
                }
                timer += Time.deltaTime;
                if (timer > 0.6f)
                {
                    timer = 0f;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        /// <summary>
        /// Over four seconds, eases the two lose effects toward a first pair of targets for half a
        /// second and then toward a second pair. After that it hides both effects.
        /// </summary>
        IEnumerator LoseAnimation()
        {
            var timer = 0f;

            var target = new Vector3(349, 66);
            var target2 = new Vector3(469, 31);
            var target3 = new Vector3(-360, 67);
            var target4 = new Vector3(-444, 45);
            while (timer < 4f)
            {
                var la = winAnime.transform.localRotation.eulerAngles;
                la -= new Vector3(0f, 0f, 60f * Time.deltaTime);
                if(timer<0.5f)
                {
                    // Lerp with Time.deltaTime covers only that fraction of the remaining distance
                    // each frame (about 1/60 at 60 fps), so the motion slows as it nears the
                    // target and need not arrive.
                    loseEffect.transform.localPosition = Vector3.Lerp(loseEffect.transform.localPosition , target, Time.deltaTime);
                    loseEffect2.transform.localPosition = Vector3.Lerp(loseEffect2.transform.localPosition ,target3,  Time.deltaTime);
                }
                else
                {
                    loseEffect.transform.localPosition = Vector3.Lerp(loseEffect.transform.localPosition , target2, Time.deltaTime);
                    loseEffect2.transform.localPosition = Vector3.Lerp(loseEffect2.transform.localPosition ,target4,  Time.deltaTime);
                }
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            loseEffect.SetActive(false);
            loseEffect2.SetActive(false);
        }
        

        [System.Serializable]
        class PointsLabel
        {
            public Text Text1;

            public void SetPoints(int points)
            {
                Text1.text = points.ToString();
            }
        }

        [System.Serializable]
        class TimerLabel
        {
            public Text Text1;
            public Text Text2;

            public void SetTime(float time)
            {
                // Rounds up, so 9.2 seconds left shows as 10, followed by the localized seconds
                // text.
                Text1.text = Mathf.CeilToInt(time).ToString() + CommonText.GetText(TextID.SEC);
            }
        }
    }

}
