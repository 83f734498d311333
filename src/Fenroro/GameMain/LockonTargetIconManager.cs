/*
 * Keeps one clickable icon over each lock-on candidate the player camera can see, and only for
 * control type 1. Once the scene reports it is initialised, the nested TargetFinder runs every
 * frame. It lists both team bases and all characters, keeps those in front of the camera with no
 * obstacle in between, and the player's own character is dropped. UpdateIconMap then adds and
 * removes icons so the map matches that list. Each icon is moved to its target's screen position
 * on the canvas, and clicking an icon raises Lockon with its target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtanix;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ターゲットへのアイコンのポジションを計算するクラス。
    /// </summary>
    public class LockonTargetIconManager : SingletonBehaviour<LockonTargetIconManager>
    {
        [SerializeField]
        private LockonTargetIcon iconPrefab;

        [SerializeField]
        private TargetFinder targetFinder;

        public readonly GameEvent<ITeamObject> Lockon = new GameEvent<ITeamObject>();

        /// <summary>
        /// Holds one icon per target; UpdateIconMap keeps its keys equal to the current visible
        /// targets.
        /// </summary>
        private readonly Dictionary<ITeamObject, LockonTargetIcon> iconMap =
            new Dictionary<ITeamObject, LockonTargetIcon>();

        private Camera canvasCamera;

        [Serializable]
        private class TargetFinder
        {
            [SerializeField]
            private LayerMask obstacleRaycastMask;

            private TeamBase[] teamBasesCache;
            private Character[] charsCache;

            [SerializeField]
            private float raycastCheckMinDistance = 3;

            private Camera Camera
            {
                get { return PlayerCamera.Instance.Camera; }
            }

            /// <summary>
            /// ロック対象になるすべてのターゲットを探します。
            /// ロック対象はTeamBaseとCharacterです。
            /// </summary>
            public IEnumerable<ITeamObject> FindTargetTeamObject()
            {
                TeamBase[] teamBases = new[]
                {
                    GemManager.Instance.BlueTeamBase,
                    GemManager.Instance.RedTeamBase,
                };

                var chars = CharacterContainer.Instance.Characters;

                // Materialised as an array, with both team bases first and then the characters.
                return teamBases.Cast<ITeamObject>().Concat(chars.Cast<ITeamObject>()).ToArray();
            }

            /// <summary>
            /// ロック対象になる、レイキャストを遮らずにCameraからみえるターゲットを探します。
            /// </summary>
            public IEnumerable<ITeamObject> FindRaycastHitTargetTeamObjects()
            {
                var result = new List<ITeamObject>();
                // Only targets in front of the camera are raycast; the rest are dropped before the
                // obstacle test.
                foreach (var target in FindTargetTeamObject().Where(x => CheckTargetIsInViewport(x.transform)))
                {
                    var origin = this.Camera.transform.position;

                    var diff = target.transform.position - origin;
                    var dir = diff.normalized;

                    var ray = new Ray(origin, dir);

                    // Stops the ray short of the target. At 10 units away with the default of 3,
                    // only the first 7 units are checked, so colliders close to the target itself
                    // do not count as obstacles.
                    var maxDistance = diff.magnitude - this.raycastCheckMinDistance;

                    RaycastHit hit;
                    if (!Physics.Raycast(ray, out hit, maxDistance, this.obstacleRaycastMask))
                    {
                        // maxDistanceの範囲内に障害物なし
                        result.Add(target);
                    }
                }

                return result;
            }

            /// <summary>
            /// ビューポートのなかにあったらtrue
            /// </summary>
            private bool CheckTargetIsInViewport(Transform target)
            {
                // Only depth is tested, so a target off to the side but in front of the camera
                // still passes.
                var viewportPosition = this.Camera.WorldToViewportPoint(target.position);
                return viewportPosition.z > 0;
            }
        }

        protected override void OnAwake()
        {
            // Only control type 1 uses icons. For other types no camera is cached and no per-frame
            // update is started.
            if (OptionSetting.ControlType != 1)
            {
                return;
            }
            var canvas = GetComponentInParent<Canvas>();
            this.canvasCamera = canvas.worldCamera;

            // Per-frame updates start only once the scene's Initialized stream emits.
            GameMainScene.Instance.Initialized
                .Subscribe(_ =>
                {
                    this.UpdateAsObservable()
                        .Subscribe(__ => OnUpdate());
                })
                .AddTo(this);
        }

        private void OnUpdate()
        {
            // Materialised to an array so UpdateIconMap can enumerate and count it several times
            // without redoing the raycasts.
            var hitTargets = this.targetFinder
                .FindRaycastHitTargetTeamObjects()
                .Where(x => !x.Equals(CharacterManager.Instance.Player))
                .ToArray();

            this.UpdateIconMap(hitTargets);

            var camera = PlayerCamera.Instance.Camera;

            foreach (var pair in this.iconMap)
            {
                var target = pair.Key;
                var icon = pair.Value;

                // ２Dを含む３Dだと翻訳量がほんの少し多くなってしまうため、ここだけ自前で計算する。
                // viewport上の位置を、HUDカメラ上のscreen座標位置に変換し、ワールドポジションにしてセットする。
                // HUDカメラはこのマネージャがいるキャンバスのCameraを渡しておく。

                var position = camera.WorldToScreenPoint(target.transform.position);
                // Keeps the icon's current depth, so it stays on its canvas plane while x and y
                // follow the target.
                position.z = icon.transform.position.z;

                icon.transform.position = this.canvasCamera.ScreenToWorldPoint(position);
            }
        }

        /// <summary>
        /// Iconのmapを、渡されたTeamObjectと同じ物にするために必要な処理を行う。
        /// すでに存在していれば使うし、渡されていないものは削除し、渡されたのにない場合は新規インスタンスを作成する。
        /// </summary>
        private void UpdateIconMap(IEnumerable<ITeamObject> newTargets)
        {
            // This first pass adds icons for new targets, so afterwards the map holds every new
            // target plus any stale ones.
            foreach (var target in newTargets)
            {
                LockonTargetIcon icon;
                if (!this.iconMap.TryGetValue(target, out icon))
                {
                    this.CreateIcon(target);
                }
            }

            // Stale entries exist exactly when the map is now larger than the new list. They are
            // copied into an array before removal because the dictionary cannot change while its
            // keys are being enumerated.
            if (newTargets.Count() < this.iconMap.Count())
            {
                foreach (var iconTarget in this.iconMap.Keys.Except(newTargets).ToArray())
                {
                    this.DestroyIcon(iconTarget);
                }
            }

            // Throws if the sizes still differ, for example when newTargets names the same object
            // twice: that object gets one icon but is counted twice.
            if (this.iconMap.Count() != newTargets.Count())
            {
                throw new System.InvalidProgramException();
            }
        }

        private LockonTargetIcon CreateIcon(ITeamObject target)
        {
            var targetIcon = Instantiate(this.iconPrefab);
            targetIcon.gameObject.SetActive(true);
            targetIcon.transform.SetParent(transform, false);

            // Any team other than Red is coloured blue. Alpha comes from the prefab.
            var color = target.TeamId == TeamId.Red ? Color.red : Color.blue;
            color.a = targetIcon.Color.a;
            targetIcon.Color = color;

            // Each icon captures its own target, so a click locks on to that object.
            targetIcon.Clicked.AddListener(() =>
            {
                this.Lockon.Invoke(target);
            });

            this.iconMap.Add(target, targetIcon);

            return targetIcon;
        }

        private void DestroyIcon(ITeamObject target)
        {
            // The dictionary indexer throws KeyNotFoundException if the target has no icon.
            var targetIcon = this.iconMap[target];
            this.iconMap.Remove(target);
            Destroy(targetIcon.gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            // In play mode, draws a red line to every candidate, including ones that are hidden or
            // blocked.
            if (!Application.isPlaying) return;

            var camera = PlayerCamera.Instance.Camera;

            foreach (var target in this.targetFinder.FindTargetTeamObject())
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(camera.transform.position, target.transform.position);
            }
        }
    }
}
