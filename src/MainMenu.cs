/*
 * Starts play by loading the scene that follows this one in the build order, and swaps the main
 * menu with another panel by showing one and hiding the other.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject mainMenu;

    public void Play()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1); // loads the next scene
    }

    public void Open(GameObject obj)
    {
        mainMenu.SetActive(false);
        obj.SetActive(true);
    }

    public void Back(GameObject obj)
    {
        obj.SetActive(false);
        mainMenu.SetActive(true);
    }
}
