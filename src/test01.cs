/*
 * Casts a ray each frame from the main camera through the mouse position and logs whether it hits
 * terrain, the back of terrain, something else or nothing. After a back-side terrain hit it casts
 * once more from the hit point along the same direction.
 */
using UnityEngine;

public class test01 : MonoBehaviour
{

    /// <summary>
    /// レイを飛ばして地形か調べる
    /// </summary>
    int GetRayPosition(Vector3 from, Vector3 direction, out Vector3 pos)
    {
        // Returns 0 for no hit within 10000 units, 1 for terrain facing the camera, -1 for terrain
        // whose normal points away from it and 2 for any other hit.
        int value = 0;
        pos = Vector3.zero;
        // Starting half a unit along the ray keeps a recast from the previous hit point from
        // finding that same surface.
        from += direction.normalized * 0.5f;

        RaycastHit hitInfo;

        if (Physics.Raycast(from, direction, out hitInfo, 10000))
        {
            pos = hitInfo.point;
            Debug.DrawLine(from, pos, Color.red);
            if (hitInfo.transform.gameObject.CompareTag("Terrain"))
            {
                Vector3 to = hitInfo.point - Camera.main.transform.position;
                if (Vector3.Dot(to, hitInfo.normal) >= 0)
                {
                    value = -1;
                }
                else
                {
                    value = 1;
                }
            }
            else
            {
                value = 2;
            }
        }

        return value;
    }

    void Update()
    {
        Vector3 pos;
        Vector3 mpos = Camera.main.transform.position;
        Vector3 direction = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1)) - mpos;

        switch (GetRayPosition(mpos, direction, out pos))
        {
            case 0:
                Debug.Log("none...");
                break;
            case -1:
                mpos = pos;
                int kekka2 = GetRayPosition(mpos, direction, out pos);
                if (kekka2 == 1)
                {
                    Debug.Log("*******AGAIN: hit Terrain!!!");
                }
                else
                {
                    print("The other transform is behind me!");
                }
                break;
            case 1:
                Debug.Log("*******hit Terrain!!!");
                break;
            case 2:
                Debug.Log("hit something");
                break;
        }
    }
}
