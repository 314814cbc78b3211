using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Teacher : MonoBehaviour
{
    private float minInterval = 5f; // minimum interval between looking
    private float maxInterval = 12f; // maximum interval between looking
    private float indicatorDuration = 2.9f; // total duaration that the light is turned on
    private float minLookingDuration = 2f; // minimum amount of time of real look back
    private float maxLookingDuration = 5f; // maximum amount of time of real look back

    public Animator warningAnim;
    public AudioSource warningAudio;

    public AudioSource teachingAudio;
    public AudioClip[] clips;

    private Animator anim;

    private PlayerController player;
    private GameManager gameManager;

    public bool isLooking { 
        get; 
        private set; 
    }

    private void Start()
    {
        player = FindObjectOfType<PlayerController>();
        gameManager = FindObjectOfType<GameManager>();
        anim = GetComponent<Animator>();
        // Pick a random clip from clips[]
        teachingAudio.clip = clips[Random.Range(0, clips.Length)];
        teachingAudio.Play();
        StartCoroutine("TurnAround");
    }

    private IEnumerator TurnAround()
    {
        if (gameManager.isGameActive)
        {
            // Interval is 5 to 12s and the warning takes the last 2.9s of it, so the quiet stretch
            // lasts 2.1 to 9.1s.
            float interval = Random.Range(minInterval, maxInterval);
            float lookingDuration = Random.Range(minLookingDuration, maxLookingDuration);
            // Waits until the indicator arrives
            yield return new WaitForSeconds(interval - indicatorDuration);
            // The game can end during any wait, so each wait is followed by a check before acting.
            if (!gameManager.isGameActive)
            {
                yield break;
            }
            // Teachers rambling stops
            teachingAudio.Pause();
            // Indicator happens here
            warningAnim.SetBool("IsWarning", true);
            warningAudio.Play();
            yield return new WaitForSeconds(indicatorDuration);
            warningAnim.SetBool("IsWarning", false);

            if (!gameManager.isGameActive)
            {
                yield break;
            }
            // Actual looking back happens after
            isLooking = true;
            anim.SetBool("IsLooking", true);
            // A short grace of 0.17s lets a player who just reached the seat survive the turn.
            yield return new WaitForSeconds(.17f);
            // If the player is not in the right position when the teacher looks, the player loses
            if (!player.inPlace) {
                gameManager.Lose();
                yield break;
            }
            yield return new WaitForSeconds(lookingDuration);

            isLooking = false;
            anim.SetBool("IsLooking", false);
            // Teachers rambling starts again. Check if the audio clip still exists
            if (teachingAudio.clip != null)
            {
                teachingAudio.Play();
            }

            // You didnt lose yet! Continue looking!
            StartCoroutine("TurnAround");
        }

    }
}
