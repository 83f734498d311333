/*
 * Blinks the assigned object: each cycle shows it for the first half second, hides it until past
 * 0.8 seconds, then restarts.
 */
using UnityEngine;

public class ButtonAniamtior : MonoBehaviour {

    [SerializeField]
    private GameObject obj;

	float timer = 0;

    void Start ()
    {

    }

    void Update ()
    {
		timer += Time.deltaTime;
		if(timer < 0.5f)
        {
            obj.SetActive(true);
        }
        else
        {
			if ( timer > 0.8f )
			{
				timer = 0;
			}
            obj.SetActive(false);
        }
	}
}
