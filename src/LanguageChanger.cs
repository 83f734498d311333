/*
 * On Start, destroys the objects of the language not in use: LanguageID 1 removes the English set,
 * any other value removes the Japanese set.
 */
using UnityEngine;

public class LanguageChanger : MonoBehaviour {

	// == 変数 =================================
	[SerializeField]
	private GameObject[] japanese;

	[SerializeField]
	private GameObject[] english;

	// == ビルトイン ============================
	void Start () {
		switch (CommonText.LanguageID)
		{
		case 1:
			foreach (GameObject go in english)
			{
				Destroy(go);
			}
			break;
			
		default:
			foreach (GameObject go in japanese)
			{
				Destroy(go);
			}
			break;
		}
	}
	
	void Update () {
	}
}
