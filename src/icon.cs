using UnityEngine;

public class icon : MonoBehaviour
{

    public float speed = 1f;

    // Use this for initialization
    void Start()
    {
        GetComponent<Animator>().SetInteger("Move", (int)ControlCharacter.MOVE.RUN);
    }

    // Update is called once per frame
    void Update()
    {
        // Reapplied every frame, overriding any other movement of the icon.
        transform.position = Vector3.zero;
        // Set every frame so live speed edits apply at once.
        GetComponent<Animator>().speed = speed;
    }

    void
        FixedUpdate()
    {
    }


}
