/*
 * Turns touches into two virtual analog sticks whose values sit in VirtualController's static
 * fields. Each VirtualStick owns one screen half and tracks a touch that began in its on-screen
 * rectangle. Each frame it maps the touch's offset from the rectangle's center to -1..1 per axis,
 * tilts a 3D stick, moves a 2D knob, fades its base panel and writes its axis pair. Awake must
 * compute the rectangle before Update runs.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BriteVia
{
    public class VirtualController
{
	static Vector2 axisLeft;
	static Vector2 axisRight;

	public static Vector2 AxisLeft
	{
		get
		{
			return axisLeft;
		}
		set
		{
			axisLeft = value;
		}
	}

	public static Vector2 AxisRight
	{
		get
		{
			return axisRight;
		}
		set
		{
			axisRight = value;
		}
	}
    }

    public class VirtualStick : MonoBehaviour
    {
        [SerializeField]
        private bool isLeft;

        [SerializeField]
        private GameObject stick3D;

        [SerializeField]
        private GameObject basePanel;

        [SerializeField]
        private RectTransform renderTexture;

        [SerializeField]
        private RectTransform stick2D;

        private const float MaxAngle = 30.0f;
        private const float offset = 5f;

        private const float stick2DSize = 50f;

        private Vector2 centerPosition;
        private float controlRadius;

        private Vector2 minPos;
        private Vector2 maxPos;

        /// <summary>
        /// Set only when a touch lands inside the rectangle, then kept while any touch stays in
        /// this stick's screen half, so a drag may leave the rectangle without releasing the stick.
        /// </summary>
        bool TouchFlag = false;

        void Awake()
        {
            // Treats the anchors as fractions of the whole screen to get a pixel rectangle:
            // anchors 0.1..0.3 on a 1000-pixel width give x from 100 to 300, computed once here.
            minPos = new Vector2(renderTexture.anchorMin.x * Screen.width, renderTexture.anchorMin.y * Screen.height);
            maxPos = new Vector2(renderTexture.anchorMax.x * Screen.width, renderTexture.anchorMax.y * Screen.height);

            controlRadius = GetControlRadius();
            centerPosition = GetCenterPosition();
        }

        void Update()
        {
            float x = 0;
            float z = 0;
            if (isTouchScreen())
            {
                if (isTouchInsideArea())
                {
                    TouchFlag = true;
                }
            }
            else
            {
                TouchFlag = false;
            }

            // Once the scene reports IsCompleted, touches are ignored and the stick returns to
            // center.
            if (Obtanix.SingletonBehaviour<Fenroro.GameMain.GameMainScene>.Instance.IsCompleted)
            {
                TouchFlag = false;
            }

            if (TouchFlag)
            {
                SetAlpha(false);
                // TouchFlag can only be true here if this frame has a touch in this half, so one
                // is found; with several, the first in touch order wins, even if it did not start
                // in the rectangle.
                Vector3 pos = GetTouchPosition();
                // The mirrored horizontal offset gives z and the vertical one x, each scaled by the
                // area's half-size on its own axis; GetAxis clamps both to -1..1.
                GetAxis((centerPosition.x - pos.x), pos.y - centerPosition.y, out z, out x);

            }
            else
            {
                SetAlpha(true);
                x = x <= MaxAngle + 1 ? x : x - 360;
                z = z <= MaxAngle + 1 ? z : z - 360;
            }

            // Example: rectangle (100,50)-(300,250), center (200,150), touch at (250,200) gives z
            // = -0.5 and x = 0.5, a tilt of (15, 0, -15) degrees and a knob offset of (25, 25).
            stick3D.transform.localRotation = Quaternion.Euler(new Vector3(x * MaxAngle, 0, z * MaxAngle));
            stick2D.localPosition = new Vector3(-z, x) * stick2DSize;

            // Both values are negated and then stored as (z, x), so the example above stores (0.5,
            // -0.5).
            SetAxis(-x, -z);
        }

        float EncodeInput(float dat)
        {
            float r = 60.0f;

            dat = Mathf.Clamp(dat, -MaxAngle, MaxAngle) * r / MaxAngle;
            float sign = Mathf.Sign(dat);

            return sign * (1 - Mathf.Sqrt(1 - (dat * dat) / (r * r)));
        }

        void SetAxis(float x, float z)
        {
            if (isLeft)
            {
                VirtualController.AxisLeft = new Vector2(z, x);
            }
            else
            {
                VirtualController.AxisRight = new Vector2(z, x);
            }
        }

        Vector3 GetTouchPosition()
        {
            return UnityEngine.Input.touches.FirstOrDefault(t => IsTouchZone(t.position)).position;
        }

        bool isTouchInsideArea()
        {
            bool flag = false;

            int tmp = Input.touches.Count(t => IsTouchMe(t.position));

            if (tmp > 0)
            {
                flag = true;
            }
            return flag;
        }

        bool isTouchScreen()
        {
            bool flag = false;

            int tmp = UnityEngine.Input.touches.Count(t => IsTouchZone(t.position));

            if (tmp > 0)
            {
                flag = true;
            }
            return flag;
        }

        public bool IsTouchMe(Vector3 pos)
        {
            bool flag = false;


            if (pos.x >= minPos.x && pos.x < maxPos.x && pos.y >= minPos.y && pos.y < maxPos.y)
            {
                flag = true;
            }
            return flag;
        }

        public bool IsTouchZone(Vector3 pos)
        {
            bool flag = false;

            Vector2 Left_MinPos = new Vector2(0, 0);
            // The left half spans x from 0 up to width/2 - 1 using integer division, the right
            // half from width/2 to the full width; both cover the full height.
            Vector2 Left_MaxPos = new Vector2(Screen.width / 2 - 1, Screen.height);

            Vector2 Right_MinPos = new Vector2(Screen.width / 2, 0);
            Vector2 Right_MaxPos = new Vector2(Screen.width, Screen.height);

            if (isLeft)
            {
                if (pos.x >= Left_MinPos.x && pos.x < Left_MaxPos.x && pos.y >= Left_MinPos.y && pos.y < Left_MaxPos.y)
                {
                    flag = true;
                }
            }
            else
            {
                if (pos.x >= Right_MinPos.x && pos.x < Right_MaxPos.x && pos.y >= Right_MinPos.y && pos.y < Right_MaxPos.y)
                {
                    flag = true;
                }
            }
            return flag;
        }

        float GetRotation(float delta)
        {
            return MaxAngle * Mathf.Clamp(delta / controlRadius, -1, 1);
        }

        void GetAxis(float dx, float dy, out float ax, out float ay)
        {
            if (dx >= 0)
            {
                // Each sign is divided by the distance from center to its own edge, so a touch on
                // either edge gives exactly ±1 and the clamp holds touches beyond it at ±1.
                ax = dx / (maxPos.x - centerPosition.x);
            }
            else
            {
                ax = dx / (centerPosition.x - minPos.x);
            }

            if (dy >= 0)
            {
                ay = dy / (maxPos.y - centerPosition.y);
            }
            else
            {
                ay = dy / (centerPosition.y - minPos.y);
            }

            ax = Mathf.Clamp(ax, -1, 1);
            ay = Mathf.Clamp(ay, -1, 1);
        }

        float GetControlRadius()
        {
            return (maxPos.y - minPos.y) / 2;
        }

        Vector2 GetCenterPosition()
        {
            float x = (minPos.x + maxPos.x) / 2;
            float y = (minPos.y + maxPos.y) / 2;

            return new Vector2(x, y);
        }

        void SetAlpha(bool isAppear)
        {
            var material = basePanel.GetComponent<MeshRenderer>().material;
            // Alpha moves 2 units per second toward 1 or 0, so a full fade takes half a second;
            // the clamp keeps it in 0..1.
            var a = Mathf.Clamp01(material.color.a + (isAppear ? 2 : -2) * Time.deltaTime);
            material.color = new Color(material.color.r, material.color.g, material.color.b, a);

        }
    }
}
