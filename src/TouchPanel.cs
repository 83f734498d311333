/*
 * Tracks a touch inside the full-screen view area and exposes its movement, distance, duration and
 * screen position. Update polls checkTouch every frame and accumulates deltas while a qualifying
 * touch lasts. It starts afresh after a frame with none. getTouchPosition3D maps the current touch
 * to a target mark or, failing that, to a point hit by a ray cast from the main camera.
 */
using UnityEngine;
using System.Diagnostics;
using System.Linq;
using Obtanix;


public class TouchPanel : MonoBehaviour
{
	bool					isView = false;
	Vector2					touchPosition = Vector2.zero;
	Vector2					initialTouchPosition = Vector2.zero;

	float					touchWidth = 0;
	float					touchHeight = 0;
	float					touchTime = 0;

	GameManager				gmanager;
	ChatController			chatCon;

	int						RaycastMask = ~(1 << 10 | 1 << 8);	// 1<<8はforestTest1の草みたいな背景タイル

	bool					_isEnable = false;
	Rect					ViewArea = new Rect(0f, 0f, 1f, 1f);

	/////////////////////////////////////////////////////////

	void Start ()
	{
		gmanager = GetComponent<GameManager>();
	}

	void Update ()
	{
		Vector2 tpos;

		if (checkTouch(out tpos))
		{
			if (!isView)
			{
				isView = true;
				initialTouchPosition = tpos;
				touchPosition = tpos;
				touchTime = 0;
			}
			// Deltas are the previous position minus the current one, so a touch moving right
			// gives a negative touchWidth. On the first frame of a touch, both deltas are zero.
			touchWidth = touchPosition.x - tpos.x;
			touchHeight = touchPosition.y - tpos.y;
			touchPosition = tpos;
			touchTime += Time.deltaTime;
		}
		else
		{
			isView = false;
		}
	}

	bool checkTouch (out Vector2 position)
	{
		int count = Input.touchCount;
		UnityEngine.Debug.Log("Input.touchCount=" + count);
		print ("Input.touchCount(p)=" + count);

		bool inZone = false;
		position = Vector3.zero;
		// When several touches qualify, the last one in Input order wins.
		for (int i = 0; i < count; i++)
		{
			Touch t = Input.GetTouch(i);
			Vector2 pos = t.position;

			if (isZoneTouch(pos, ViewArea, false))
			{
				inZone = true;
				position = pos;
			}
		}

		return inZone;
	}

	bool isZoneTouch (Vector2 pos, Rect rect, bool isKeepRatio)
	{
		// Flips y to a top-left origin so the touch can be compared with the pixel rects used
		// below.
		pos = new Vector2(pos.x, Screen.height - pos.y);

		Rect zone;
		if (isKeepRatio) zone = LegacyUtils.PositionRatio2Pixel_Keep(rect.x, rect.y, rect.width, rect.height);
		else			 zone = LegacyUtils.PositionRatio2Pixel(rect.x, rect.y, rect.width, rect.height);

		if (pos.x >= zone.x && pos.x < zone.x + zone.width && pos.y >= zone.y && pos.y < zone.y + zone.height)
		{
			// While _isEnable is false, any touch inside the view area is accepted without the
			// button checks below.
			if (!_isEnable) return true;

			zone = gmanager.ChatInputRect;

			if (!chatCon)
			{
				startTouchPanel();
			}
			// A touch is accepted only if it misses each of these rects in turn. The chat input
			// rect counts only while chat is open.
			if (!chatCon.isChatOn || pos.x < zone.x || pos.x >= zone.x + zone.width || pos.y < zone.y || pos.y >= zone.y + zone.height)
			{
				zone = LegacyUtils.GetChatButtonRect();
				if (pos.x < zone.x || pos.x >= zone.x + zone.width || pos.y < zone.y || pos.y >= zone.y + zone.height)
				{
					zone = LegacyUtils.GetNaviButtonRect();
					if (pos.x < zone.x || pos.x >= zone.x + zone.width || pos.y < zone.y || pos.y >= zone.y + zone.height)
					{
						zone = LegacyUtils.GetRushButtonRect();
						if (pos.x < zone.x || pos.x >= zone.x + zone.width || pos.y < zone.y || pos.y >= zone.y + zone.height)
						{
							zone = LegacyUtils.GetHoldonButtonRect();
							if (pos.x < zone.x || pos.x >= zone.x + zone.width || pos.y < zone.y || pos.y >= zone.y + zone.height)
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}

	public bool isTouched ()
	{
		return isView;
	}

	public float getTouchWidthSpeed ()
	{
		// Turns the last frame's pixel delta into a per-second rate scaled by 0.1. For example, 6
		// pixels at 60 fps gives 36.
		if (isView) return touchWidth / Time.deltaTime * 0.1f;
		return 0;
	}
	public float getTouchHeightSpeed ()
	{
		if (isView) return touchHeight / Time.deltaTime * 0.1f;
		return 0;
	}
	public float getTouchDistance ()
	{
		return Vector2.Distance(initialTouchPosition, touchPosition);
	}
	public float getTouchSpeedAverage ()
	{
		// Averages over the whole touch from its start point to its current point. For example,
		// 120 pixels over 2 seconds gives 6.
		return Vector2.Distance(initialTouchPosition, touchPosition) / touchTime * 0.1f;
	}

	public float getTouchTime ()
	{
		return touchTime;
	}

	void startTouchPanel ()
	{
		UnityEngine.Debug.Log("***** startTouchPanel()");
		chatCon = GameObject.FindObjectOfType<ChatController>();
		_isEnable = true;
	}

	public void endTouchPanel ()
	{
		_isEnable = false;
	}

	///////////////////////////////////////////////////////////
	int GetRayPosition (Vector3 from, Vector3 direction, out Vector3 pos)
	{
		int result = 0;
		pos = Vector3.zero;
		// Starts the ray half a unit along its direction, so a ray continued from a previous hit
		// point does not hit that same surface again.
		from += direction.normalized * 0.5f;

		RaycastHit hit;
		if (Physics.Raycast(from, direction, out hit, 10000f, RaycastMask))
		{
			pos = hit.point;
			UnityEngine.Debug.DrawLine(from, pos, Color.red);

			// Returns 0 for no hit and 2 for a non-Terrain hit. For Terrain it returns -1 when the
			// camera-to-hit vector points the same way as the surface normal, meaning the back
			// face is toward the camera, and 1 otherwise.
			if (hit.transform.gameObject.CompareTag("Terrain"))
			{
				Vector3 v = hit.point - Camera.main.transform.position;
				if (Vector3.Dot(v, hit.normal) >= 0)
				{
					result = -1;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 2;
			}
		}
		return result;
	}

	public GameObject getTouchPosition3D (out Vector3 pos)
	{		// タッチされた位置に対応するTargetIconを探す。なければなし
		pos = Vector3.zero;
		GameObject r = null;
		float rangeMax = -1;
		ControlTargetMark[] targets = GameObject.FindObjectsOfType<ControlTargetMark>();
		foreach (ControlTargetMark target in targets)
		{
			if (!target.enabled) continue;
			// Picks the enabled mark with the highest IsInTargetMarkArea score. Because rangeMax
			// starts at -1, a score of -1 or lower never selects a mark.
			float range = target.IsInTargetMarkArea(new Vector2(touchPosition.x, touchPosition.y));
			if (range > rangeMax)
			{
				rangeMax = range;
				r = target.gameObject;
				pos = r.transform.position;
			}
		}

		if (!r)
		{	// なければマップ側
			Vector3 from = Camera.main.transform.position;		// カメラからマウスカーソル位置に向かって半直線を伸ばし、地面や障害物に当たればその位置に設置可。当たらなければなし

			Vector3 direction = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 1)) - from;

			// On -1 the ray is cast once more from the hit point. The second result code is
			// ignored, so pos ends as zero if that ray hits nothing.
			if (GetRayPosition (from, direction, out pos) == -1)
			{
				GetRayPosition (pos, direction, out pos);		// 自身0点目の前方視界に地形があったので、更に伸ばす
			}
		}
		return r;
	}

	public Vector2 getScreenPosition
	{
		get{ return touchPosition; }
	}
}
