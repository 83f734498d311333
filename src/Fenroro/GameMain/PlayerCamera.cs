/*
 * Keeps a camera rig a fixed distance behind the local player every LateUpdate, after the rotator
 * has set its orientation. The rig itself follows the player. The child camera slides along its
 * local z toward the player whenever a sphere cast from the focus point finds geometry in the way.
 * The first frame with a player snaps everything into place, and later frames smooth both the
 * height and the pull-in.
 */
using Obtanix;
using UniRx;
using UnityEngine;

namespace Fenroro.GameMain
{
    public class PlayerCamera : SingletonBehaviour<PlayerCamera>
    {
        [SerializeField]
        LayerMask raycastLayerMask;

        // プレイヤーからの距離
        [SerializeField]
        float playerDistance = 4.0f;

        // フォーカスすべき位置のy座標オフセット(プレイヤー位置)
        [SerializeField]
        float focusPositionHeight = 0.7f;

        [SerializeField]
        float traceLerpSpeed = 5.0f;

        [SerializeField]
        float warpDistance = 3.0f;

        new Camera camera;
        PlayerCameraRotator rotator;
        bool skipped = true;

        public Camera Camera { get { return camera; } }

        float clippingRadius;

        protected override void OnAwake()
        {
            camera = GetComponentInChildren<Camera>();
            
            rotator = GetComponent<PlayerCameraRotator>();

            camera.nearClipPlane = 0.15f;
            // These are the half-height and half-width of the near plane, and their diagonal
            // becomes the sphere-cast radius. Example: near 0.15, a field of view of 60 and a 16:9
            // screen give about 0.087 and 0.154, so a radius near 0.177.
            var yLenHalf = camera.nearClipPlane * Mathf.Tan(camera.fieldOfView * Mathf.PI / 360);
            var xLenHalf = yLenHalf * Screen.width / Screen.height;
            clippingRadius = Mathf.Sqrt(yLenHalf * yLenHalf + xLenHalf * xLenHalf);
        }

        // プレイヤーをフォーカスする(再度向きを合わせる)
        public void FolowPlayer()
        {
            rotator.FollowPlayer();
        }

        // Update.では、まだPlayerの位置が変わらず、
        // ゴム床にめり込むように動き、
        //酔いやすい
        void LateUpdate()
        {
            var mainTarget = CharacterManager.Instance.Player;

            if (mainTarget == null)
            {
                // Playerが生成される前にここに来てしまっている
                return;
            }

            rotator.UpdateRotation();

            var cameraOffset = -transform.forward * playerDistance;

            // ローカル座標じゃないフォーカス座標
            var focusPos = mainTarget.transform.position + Vector3.up * focusPositionHeight;

            // 追尾してくるカメラ座標(ローカル座標ではない)
            var traceCameraPos = focusPos + cameraOffset;

            if (skipped)
            {
                transform.position = traceCameraPos;
                skipped = false;

                // The child camera is reset so its local z axis lines up with the rig's forward,
                // which is what makes a local z shift move it toward the player.
                this.camera.transform.localPosition = Vector3.zero;
                this.camera.transform.localRotation = Quaternion.identity;
                this.camera.transform.localScale = Vector3.one;

                FolowPlayer();

                var limitedZPos = GetLimitedCameraZPos(focusPos, traceCameraPos);
                SetCameraLocalZPos(limitedZPos, 1f);
            }
            else
            {
                // ワープするらしいときはカメラ追従をしない
                if (Vector3.Distance(traceCameraPos, transform.position) < warpDistance)
                {
                    // Only the height is smoothed, at 10 * deltaTime per frame; a jump farther
                    // than warpDistance is taken at once.
                    traceCameraPos.y = Mathf.Lerp(transform.position.y, traceCameraPos.y, 10f * Time.deltaTime);
                }

                transform.position = traceCameraPos;

                var zPos = GetLimitedCameraZPos(focusPos, traceCameraPos);
                SetCameraLocalZPos(zPos, traceLerpSpeed * Time.deltaTime);
            }
        }

        void SetCameraLocalZPos(float z, float lerpValue)
        {
            var localPos = camera.transform.localPosition;
            z = Mathf.Lerp(localPos.z, z, lerpValue);

            camera.transform.localPosition = new Vector3(localPos.x, localPos.y, z);
        }

        /// <summary>
        /// Returns how far the camera should move forward from the rig. Example: rig 4 units away,
        /// radius 0.18, hit at 2.5 gives 4 + 0.18 - 2.5 = 1.68, clamped to 0..4. With no hit it
        /// returns 0, so the camera eases back to the rig.
        /// </summary>
        float GetLimitedCameraZPos(Vector3 focusPos, Vector3 nextPosition)
        {
            var dir = nextPosition - focusPos;
            var len = dir.magnitude;

            var ray = new Ray(focusPos, dir.normalized);
            RaycastHit raycastHit;
            var hit = Physics.SphereCast(
                ray,
                clippingRadius,
                out raycastHit,
                len + clippingRadius,
                raycastLayerMask
            );

            if (hit)
            {
                // クリッピングする可能性がある
                var clippingDistance = len + clippingRadius - raycastHit.distance;
                return Mathf.Clamp(clippingDistance, 0f, len);
            }

            return 0f;
        }
    }
}
