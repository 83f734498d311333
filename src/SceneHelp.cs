/*
 * Loads the MainMenu scene when the referenced help view raises Closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneHelp : MonoBehaviour
{

    [SerializeField]
    private HelpView helpView;

    void Start()
    {
        this.helpView.Closed += 
            () =>
        {
            SceneManager.LoadScene("MainMenu");
        };
    }
}
