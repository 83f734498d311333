/*
 * Turns the camera rig around the player from drag input on the scene's WorldView, with optional
 * inertia after a drag ends. The WorldView listeners only set flags and record scaled drag deltas
 * in a DragRecord. The actual rotation happens when PlayerCamera calls UpdateRotation each
 * LateUpdate. Speeds are in degrees per second, since RotateByDragging scales them by deltaTime.
 * Pitch stays within minXAngle..maxXAngle, and FollowPlayer realigns the yaw to the player and
 * drops any leftover motion.
 */
using System.Collections.Generic;
using Obtanix;
using UnityEngine;

namespace Fenroro.GameMain
{
    public class PlayerCameraRotator : MonoBehaviour
    {
        [SerializeField]
        WorldView worldView;

        [SerializeField]
        float rotateSpeed = 1.0f;

        [SerializeField]
        float focusHeightOffset = 0f;

        [SerializeField]
        float defaultXAngle = 20f;

        [SerializeField, Range(-90f, 0f)]
        float minXAngle = -30f;

        [SerializeField, Range(0f, 90f)]
        float maxXAngle = 45f;

        [SerializeField]
        bool useInertia = true;

        Vector2 inertiaSpeed = Vector2.zero;
        bool isDragging = false;
        int horizontalDragDirection;
        int verticalDragDirection;
        float cameraSensitivity;

        readonly DragRecord dragRecord = new DragRecord();

        void Awake()
        {
            // Direction signs and sensitivity are read once here, so option changes apply from the
            // next Awake.
            horizontalDragDirection = OptionSetting.HorizontalReverse ? -1 : 1;
            verticalDragDirection = OptionSetting.VerticalReverse ? -1 : 1;
			cameraSensitivity = OptionSetting.Sensitivity;

			var wv = FindObjectOfType<WorldView>();

			wv.Pressed.AddListener(eventData => inertiaSpeed = Vector2.zero);

			wv.DragBegin.AddListener(eventData => isDragging = true);

            wv.Dragging.AddListener(eventData =>
            {
                var delta = wv.transform.InverseTransformVector(eventData.delta);
                delta *= 3.5f;

                // 感度設定に対応
                var c = rotateSpeed * (0.25f + cameraSensitivity * 0.75f) * 0.3f;
                // Example: with rotateSpeed 1 the factor c is 0.075 at sensitivity 0 and 0.3 at
                // sensitivity 1.
                dragRecord.Add(new Vector2(-delta.x * c * horizontalDragDirection, delta.y * c * verticalDragDirection));
            });

            wv.DragEnd.AddListener(eventData =>
            {
                isDragging = false;
                // Inertia starts at the mean of the recorded samples, at most six, and then the
                // record is emptied.
                inertiaSpeed = dragRecord.GetAverage();
                dragRecord.Clear();
            });

            SetCameraAngleX(defaultXAngle);
        }

        /// <summary>
        /// Replaces only the pitch of the local rotation, keeping yaw and roll.
        /// </summary>
        void SetCameraAngleX(float angle)
        {
            var angles = transform.localEulerAngles;
            angles.x = angle;
            transform.localRotation = Quaternion.Euler(angles);
        }

        public void UpdateRotation()
        {
            // カメラの高さ方向を調整
            UpdateAngle();
        }

        public void FollowPlayer()
        {
            var player = CharacterManager.Instance.Player;

            if (player == null)
            {
                return;
            }

            var mTransform = player.transform;
            // Rotating around the player by the yaw difference gives the rig the player's heading
            // while keeping its distance.
            var sub = mTransform.eulerAngles.y - transform.eulerAngles.y;
            transform.RotateAround(mTransform.position, Vector3.up, sub);
            inertiaSpeed = Vector2.zero;

            dragRecord.Clear();
        }

        void UpdateAngle()
        {
            var player = CharacterManager.Instance.Player;

            if (player == null)
            {
                return;
            }

            var mTransform = player.transform;

            if (isDragging)
            {
                // ドラッグ中
                // 慣性用にドラッグ速度を保持しておく
                var dragSpeed = dragRecord.PullLast();

                if (dragSpeed.magnitude > 3f)
                {
                    // 自動でドラッグ中の回転角が3deg/Frame以上になったら回転する
                    // ※3は目視で決定
                    RotateByDragging(mTransform, dragSpeed);
                }
            }
            else
            {
                if (useInertia)
                {
                    // ドラッグが離されたので慣性移動
                    var x = inertiaSpeed.x;
                    var y = inertiaSpeed.y;
                    // Each frame keeps about 1 - 2 * deltaTime of the speed; at 60 frames per
                    // second that is roughly 0.967, so inertia fades over a second or two.
                    x = Mathf.Lerp(x, 0, 2f * Time.deltaTime);
                    y = Mathf.Lerp(y, 0, 2f * Time.deltaTime);
                    inertiaSpeed = new Vector2(x, y);

                    RotateByDragging(mTransform, inertiaSpeed);
                }
                else
                {
                    inertiaSpeed = Vector2.zero;
                }
            }
        }

        // 前回と今回のドラッグ変化量から回転しておく
        void RotateByDragging(Transform center, Vector2 speed)
        {
            // 中心位置
            var focusPos = center.position + Vector3.up * focusHeightOffset;

            // 水平方向
            transform.RotateAround(focusPos, Vector3.up, speed.x * Time.deltaTime);

            // 垂直方向(角度を(-180,180]の範囲に変換)
            var currentAngle = transform.eulerAngles.x;
            // Example: an Euler x of 350 becomes -10.
            currentAngle %= 360f;
            if (currentAngle > 180)
            {
                currentAngle -= 360;
            }

            var yDiff = speed.y * Time.deltaTime;
            // Example: at 40 degrees with maxXAngle 45, a step of 10 is clamped to 45, so only 5
            // degrees are applied about the rig's right axis.
            var nextAngle = Mathf.Clamp(yDiff + currentAngle, minXAngle, maxXAngle);
            transform.RotateAround(focusPos, transform.right, nextAngle - currentAngle);
        }

        /// <summary>
        /// Holds at most six recent drag samples plus the value added last; Clear resets both.
        /// </summary>
        class DragRecord
        {
            readonly Queue<Vector2> queue = new Queue<Vector2>();

            Vector2 last = Vector2.zero;

            public Vector2 PullLast()
            {
                var result = last;
                last = Vector2.one;
                Add(last);
                return result;
            }

            /// <summary>
            /// Returns zero for an empty record instead of dividing by zero.
            /// </summary>
            public Vector2 GetAverage()
            {
                var result = Vector2.zero;
                if (queue.Count == 0)
                {
                    return result;
                }

                foreach (var item in queue)
                {
                    result += item;
                }
                return result / queue.Count;
            }

            public void Add(Vector2 value)
            {
                last = value;
                queue.Enqueue(value);
                if (queue.Count > 6)
                {
                    queue.Dequeue();
                }
            }

            public void Clear()
            {
                last = Vector2.zero;
                queue.Clear();
            }
        }
    }
}
