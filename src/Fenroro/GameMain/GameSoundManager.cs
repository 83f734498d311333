/*
 * Plays sound effects and background music through the one AudioSource on its object. Clips are
 * looked up by id in dictionaries built on awake from the inspector arrays. Effects play as
 * one-shots over the current music, and both methods obey the SE and BGM option switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲーム用のサウンドを管理
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class GameSoundManager : Obtanix.SingletonBehaviour<GameSoundManager>
    {
        /// <summary>
        /// 効果音のセッティング
        /// </summary>
        [Serializable]
        class SESetting
        {
            public GameSEId id;
            public AudioClip clip;
        }

        /// <summary>
        /// BGMのセッティング
        /// </summary>
        [Serializable]
        class BgmSetting
        {
            public GameBgmId id;
            public AudioClip clip;
        }

        [SerializeField]
        SESetting[] seSettings;

        [SerializeField]
        BgmSetting[] bgmSettings;

        Dictionary<GameSEId, AudioClip> seDic;
        Dictionary<GameBgmId, AudioClip> bgmDic;

        AudioSource audioSource;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnAwake()
        {
            audioSource = GetComponent<AudioSource>();

            // Each id may appear only once in each array; a duplicate makes ToDictionary throw
            // ArgumentException during awake.
            seDic = seSettings.ToDictionary(x => x.id, x => x.clip);
            bgmDic = bgmSettings.ToDictionary(x => x.id, x => x.clip);
        }

        /// <summary>
        /// 効果音を鳴らす
        /// </summary>
        /// <param name="id">ID</param>
        public void PlaySE(GameSEId id)
        {
            // With SE off no effect plays; the shared AudioSource keeps playing the BGM.
            if (!OptionSetting.SE)
            {
                return;
            }

            // An id without a configured clip throws KeyNotFoundException.
            audioSource.PlayOneShot(seDic[id]);
        }

        public void PlayBGM(GameBgmId id, bool loop = true)
        {
            // With BGM turned off the source is stopped, so music that is already playing goes
            // silent at the next PlayBGM call.
            if (!OptionSetting.BGM)
            {
                audioSource.Stop();
                return;
            }

            audioSource.clip = bgmDic[id];
            audioSource.loop = loop;
            audioSource.Play();
        }
    }
}
