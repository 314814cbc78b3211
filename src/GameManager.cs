using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private int timer; // Total amount of seconds since the game started

    public AudioSource teachingAudio; // teaching voice
    public AudioSource endAudio; // win/lose
    public AudioClip winClip;
    public AudioClip loseClip;
    public Animator UIanim;

    public bool isGameActive { get; private set; }

    public TextMeshProUGUI timerText; // the ui text of the timer, displaying the time
    public TextMeshProUGUI finalTimerText; // the ui text of the timer, displaying the time for the end screen
    private Student[] students; // keeps track of the students in the game

    private void Start()
    {
        isGameActive = true;
        // Finds all the students in the scene
        students = FindObjectsOfType<Student>();
        // Starts after one second, so the first displayed value is 1 when one second has passed.
        InvokeRepeating("UpdateTimer", 1f, 1f); // updates the timer every second
    }

    // Happens when player wins
    public void Win()
    {
        isGameActive = false;
        finalTimerText.text = "Time: " + timer.ToString();
        timerText.gameObject.SetActive(false);
        teachingAudio.Stop();
        // Clearing the clip also tells Teacher not to resume the teaching voice after a look.
        teachingAudio.clip = null; // removes the teaching audio from memory
        endAudio.PlayOneShot(winClip);
        UIanim.SetTrigger("Win");
    }

    // Happens when the player lose
    public void Lose()
    {
        // Both the player and the teacher can call this after the game has ended; the end screen
        // stays as it was.
        if (!isGameActive)
        {
            return;
        }
        isGameActive = false;
        teachingAudio.Stop();
        teachingAudio.clip = null; // removes the teaching audio from memory
        endAudio.PlayOneShot(loseClip);
        UIanim.SetTrigger("Lose");
    }

    public void Restart()
    {
        // Coroutines are stopped before reloading so pending Tickle or DecreaseMeter steps do not
        // run against the scene being unloaded.
        foreach (Student student in students)
        {
            student.StopAllCoroutines();
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    // Calls Win() if all the students are laughing
    public void CheckifWin()
    {
        // An empty student list counts as a win, because the loop never returns early.
        foreach (Student student in students)
        {
            if (!student.isLaughing)
            {
                return;
            }
        }
        Win();
    }

    private void UpdateTimer()
    {
        // InvokeRepeating keeps firing after the game ends; this freezes the count so the end
        // screen time matches.
        if (!isGameActive)
        {
            return;
        }
        timer++;
        timerText.text = timer.ToString();
    }
}
