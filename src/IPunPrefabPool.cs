/*
 * Pool contract that creates a GameObject by prefab id at a position and rotation, and takes it
 * back in Destroy.
 */
using UnityEngine;

public interface IPunPrefabPool
{
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    void Destroy(GameObject gameObject);
}
