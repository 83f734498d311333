using UnityEngine;

namespace Fenroro.GameMain.CharacterComponent
{
    /// <summary>
    /// キャラクターを地面 (レイヤー "Terrain") の上で動かす。
    /// AutoMoveToDestination の間は Speed で目的地へ向かう。足元は地面の高さに合わせ、地面の外へは出ない。
    /// </summary>
    public class CharacterMoveController : ICharacterModelController
    {
        /// <summary>
        /// The ground is looked for from this height above a point down to this far below it, so a
        /// character spawned 1.2 above its base still finds the ground.
        /// </summary>
        const float GroundProbeHeight = 2f;
        const float GroundProbeDepth = 10f;

        readonly Transform transform;
        readonly int groundLayerMask;

        Vector3 destination;
        Vector3 lastPosition;

        public CharacterMoveController(Transform transform)
        {
            this.transform = transform;
            var terrainLayer = LayerMask.NameToLayer("Terrain");
            // Without a "Terrain" layer nothing is ground: the character keeps its height.
            groundLayerMask = terrainLayer >= 0 ? 1 << terrainLayer : 0;
            lastPosition = transform.position;
        }

        /// <summary>
        /// 前回の Update からの移動量 (毎秒)
        /// </summary>
        public Vector3 Velocity { get; private set; }

        /// <summary>
        /// 目的地へ向かう速さ (毎秒)
        /// </summary>
        public float Speed { get; set; }

        public bool AutoMoveToDestination { get; set; }

        public Vector3 GetDestination()
        {
            return destination;
        }

        public void SetDestination(Vector3 destination)
        {
            this.destination = destination;
        }

        /// <summary>
        /// 水平に distance だけ動かし、高さを地面に合わせる。
        /// A step that leaves the ground is not taken, unless the character already stands
        /// off the ground.
        /// </summary>
        public void Move(Vector3 distance)
        {
            var current = transform.position;
            var next = current + new Vector3(distance.x, 0f, distance.z);

            float groundHeight;
            if (FindGround(next, out groundHeight))
            {
                next.y = groundHeight;
            }
            else if (FindGround(current, out groundHeight))
            {
                return;
            }

            transform.position = next;
        }

        /// <summary>
        /// 1 フレーム分進める。目的地を通り越さない。
        /// </summary>
        public void Update(float deltaTime)
        {
            if (AutoMoveToDestination)
            {
                var offset = destination - transform.position;
                offset.y = 0f;
                Move(Vector3.ClampMagnitude(offset, Speed * deltaTime));
            }

            var position = transform.position;
            Velocity = deltaTime > 0f ? (position - lastPosition) / deltaTime : Vector3.zero;
            lastPosition = position;
        }

        bool FindGround(Vector3 point, out float height)
        {
            height = point.y;
            if (groundLayerMask == 0)
            {
                return false;
            }

            var ray = new Ray(point + Vector3.up * GroundProbeHeight, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, GroundProbeHeight + GroundProbeDepth, groundLayerMask))
            {
                height = hit.point.y;
                return true;
            }
            return false;
        }
    }
}
