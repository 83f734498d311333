/*
 * Draws a lock-on marker made of several images that start where the prefab placed them, slide
 * toward the locked target's on-screen position and then follow it. Initialize records each
 * image's starting position. Update maps the target through the player camera into the canvas
 * camera's space. It then eases each image toward the target's first-frame position and adds how
 * far the target has moved since then.
 */
using System.Linq;
using Obtanix;
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain
{
    public class LockonEffect : MonoBehaviour
    {
        [SerializeField]
        private GameObject root;
        [SerializeField]
        private Image[] images;

        private Transform target;
        private Canvas canvas;

        private AnimationData[] data;

        private Vector3? defaultTargetPos;

        private class AnimationData
        {
            public Image Image;
            public Vector3 Pos;

            public AnimationData(Image image)
            {
                this.Image = image;
                this.Pos = image.transform.position;
            }
        }

        public void Initialize(Transform target)
        {
            this.target = target;
            this.data = this.images.Select(x => new AnimationData(x)).ToArray();
        }

        void Update()
        {
            if (this.target == null) return;
            if (this.images.Length == 0) return;

            if (this.canvas == null)
            {
                this.canvas = GetComponentInParent<Canvas>();
            }

            // The first frame fixes the reference position; later frames only add the offset from
            // it.
            if (!this.defaultTargetPos.HasValue)
            {
                this.defaultTargetPos = GetTargetScreenPosition();
            }
            var targetScreenPosition = GetTargetScreenPosition();
            var diff = targetScreenPosition - this.defaultTargetPos.Value;

            foreach (var v in this.data)
            {
                // The factor 10 * deltaTime closes about a sixth of the remaining gap per frame at
                // 60 fps (10/60).
                v.Pos = Vector3.Lerp(v.Pos, this.defaultTargetPos.Value, 10 * Time.deltaTime);
                v.Image.transform.position = v.Pos + diff;
            }

            Vector3 viewportPos = PlayerCamera.Instance.Camera.WorldToViewportPoint(target.position);
            // Hides the marker while the target is behind the player camera.
            this.root.SetActive(viewportPos.z > 0);
        }

        private Vector3 GetTargetScreenPosition()
        {
            var canvasCamera = this.canvas.worldCamera;

            var position = PlayerCamera.Instance.Camera.WorldToScreenPoint(this.target.position);
            // Depth is zeroed, so the canvas camera places the point at zero distance from itself.
            position.z = 0;

            return canvasCamera.ScreenToWorldPoint(position);
        }
    }
}
