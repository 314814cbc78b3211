using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    private float speed = 4f; // the movement speed

    private bool isTickling; // is the player tickling?
    public bool inPlace { get; private set; }

    private Rigidbody2D rb;
    private Animator anim;
    private Vector2 inputDir;
    private Vector2 moveDir;

    private Student student; // the nearest student to the player
    private GameManager gameManager;
    private MusicManager musicManager;
    private Teacher teacher;

    private void Start()
    {
        inPlace = true;
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        gameManager = FindObjectOfType<GameManager>();
        musicManager = FindObjectOfType<MusicManager>();
        teacher = FindObjectOfType<Teacher>();
    }

    private void Update()
    {
        // Updates the animator
        anim.SetFloat("Horizontal", inputDir.x);
        anim.SetFloat("Vertical", inputDir.y);
        anim.SetFloat("Speed", inputDir.sqrMagnitude);
    }

    public void Move(InputAction.CallbackContext context)
    {
        // Moves the player
        inputDir.x = context.ReadValue<Vector2>().x;
        inputDir.y = context.ReadValue<Vector2>().y;
        // Speed is applied here but velocity is written in FixedUpdate, so physics sees a steady
        // value between input events.
        moveDir = inputDir * speed;
    }

    public void Tickle(InputAction.CallbackContext context)
    {
        // Only tickles if theres a student available to tickle
        // The tickling only happens while the laugh meter doesnt get the student to laugh yet
        if (student != null && gameManager.isGameActive)
        {
            // The isTickling flag ignores a repeated performed event so StartTickling is not
            // restarted mid-sequence.
            if (context.performed && !isTickling) // when the tickle key is pressed
            {
                isTickling = true;
                student.StartTickling();
            }
            else if (context.canceled) // when the tickle key isnt pressed
            {
                student.StopTickling();
                isTickling = false;
            }
        }
    }

    private void FixedUpdate()
    {
        rb.velocity = moveDir;
    }

    // Sets the nearest student to the student that the player triggered
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Student"))
        {
            // Only the most recent student entered is kept; entering a second one stops the
            // first one's tickling before replacing it.
            if (student != null)
            {
                student.StopTickling();
                isTickling = false;
            }
            student = collision.GetComponentInParent<Student>();
        }
        else if (collision.CompareTag("Seat"))
        {
            inPlace = true;
            // Returning to the seat always calms the music, even if the player never left tension.
            musicManager.FadeInCalm();
        }
    }

    // Just disable all the effects made by this student, then set the student to null
    private void OnTriggerExit2D(Collider2D collision)
    {
        // After the game ends, leaving a student keeps the reference, so the tickle state is left
        // as it was.
        if (collision.CompareTag("Student") && gameManager.isGameActive && collision.GetComponentInParent<Student>() == student)
        {
            student.StopTickling();
            isTickling = false;
            student = null;
        }
        else if (collision.CompareTag("Seat"))
        {
            inPlace = false;
            musicManager.FadeinTense();
            // Leaving the seat while the teacher is already facing the class loses at once, not
            // only at the start of a look.
            if (teacher.isLooking)
            {
                gameManager.Lose();
            }
        }
    }
}
