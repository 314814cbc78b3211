using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Student : MonoBehaviour
{
    /// <summary>
    /// Ranges from 0 to maxLaugh; reaching maxLaugh makes the student laugh for good.
    /// </summary>
    private int laughMeter; // the bar that the student laughs at
    private int maxLaugh = 10; // maximum amount the students laugh
    private float decreaseInterval = 1.5f; // the time it takes for the laugh meter to decrease a unit

    public bool isLaughing { get; private set; } // true when the Laugh() is called

    public Sprite[] sprites;

    public Animator meterAnim;

    public Transform[] rightPositions; // positions for students that should be on the right
    public Transform[] leftPositions; // positions for students that should be on the left
    public bool isRight; //will the student spawn on the right?

    public AudioClip[] laughs; // sound clips for students laughing
    private AudioSource source;

    private SpriteRenderer spriteRenderer;
    private Slider slider; // the slider for the laugh meter
    private GameManager gameManager;

    private bool beingTickled = false; // is the student being tickled?

    private void Start()
    {
        // Runs before the other setup so the position check sees siblings already placed.
        SetPlace();
        slider = GetComponentInChildren<Slider>();
        gameManager = FindObjectOfType<GameManager>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        source = GetComponentInChildren<AudioSource>();

        // Change student sprite
        spriteRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
        // Set the starting variables
        laughMeter = 0;
        isLaughing = false;
        UpdateSlider();
    }

    //Sets the right or left position for the student, while revalidating if the position is already occupied
    private void SetPlace()
    {
        // Set position
        do
        {
            if (isRight)
            {
                transform.position = rightPositions[Random.Range(0, rightPositions.Length)].position;
            } 
            else
            {
                transform.position = leftPositions[Random.Range(0, leftPositions.Length)].position;
            }
        } while (CheckOthers() == true);
        
    }

    // Returns true if there is a student with the same position
    private bool CheckOthers()
    {
        // Students still at spawn also count, so a match with any unplaced one forces a retry.
        Student[] students = FindObjectsOfType<Student>();
        foreach (Student student in students)
        {
            if (student != this && student.transform.position == this.transform.position)
            {
                return true;
            }
        }
        return false;
    }

    // Kinda self explanatory;
    private IEnumerator DecreaseMeter()
    {
        // One unit drops every 1.5s, so a full meter of 10 empties in 15s.
        yield return new WaitForSeconds(decreaseInterval);
        if (!gameManager.isGameActive)
        {
            yield break;
        }
        if (!beingTickled && !isLaughing && laughMeter > 0)
        {
            laughMeter--;
            UpdateSlider();
            // Chains itself instead of looping, which is why StartTickling can end it with
            // StopAllCoroutines.
            StartCoroutine("DecreaseMeter");
        }
        else
        {
            yield return null;
        }
    }

    // Kinda self explanatory;
    public void StartTickling()
    {
        // Also ends a pending Tickle chain, so two Tickle chains never run together.
        StopAllCoroutines(); // stops the DecreaseMeter corotuine
        beingTickled = true;
        StartCoroutine("Tickle");
    }

    // Kinda self explanatory;
    public void StopTickling()
    {
        // Prevents starting a second DecreaseMeter chain when exiting a student that was never
        // tickled.
        if (!beingTickled) // if this function is called when the player overlaps the student without tickling
        {
            return;
        }
        beingTickled = false;
        StartCoroutine("DecreaseMeter");
    }

    // Starts a tickling sequence to the student.
    private IEnumerator Tickle()
    {
        // Half a second per unit, so ten units take 5s of continuous tickling.
        yield return new WaitForSeconds(.5f);
        if (!gameManager.isGameActive)
        {
            yield break;
        }
        // laughMeter++ in a consistent rate until the student is laughing
        if (beingTickled && !isLaughing)
        {
            laughMeter++;
            UpdateSlider();
            // Laugh fires once: further Tickle calls stop because isLaughing stays true.
            if (laughMeter >= maxLaugh)
            {
                Laugh();
                yield break;
            }
            StartCoroutine("Tickle");
        }
        else
        {
            yield return null;
        }
    }

    // Update the slider value to match the laugh meter
    public void UpdateSlider()
    {
        slider.value = laughMeter;
    }

    // Function for the student to laugh, as the name suggests
    // Called when the laugh meter exceeds a certain amount.
    private void Laugh()
    {
        isLaughing = true;
        meterAnim.SetTrigger("Vanish");
        // plays a random audio clip with laughs[]
        // randomizes the pitch of the student
        source.pitch = Random.Range(.5f, 1.5f);
        source.PlayOneShot(laughs[(Random.Range(0,laughs.Length))], 1f);
        // Each laugh rechecks every student, so the last one to laugh ends the game.
        gameManager.CheckifWin();
    }
}
