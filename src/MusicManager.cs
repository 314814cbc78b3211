using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Calm and tense fade to different peak volumes; FadeIn picks the peak by comparing the source
    /// against these two fields.
    /// </summary>
    private float maxVolCalm = 0.8f;

    private float maxVolTense = 0.6f;

    private float fadeDuration = 1f;

    public AudioSource calm;

    public AudioSource tense;

    // Stops all the music and plays the calm music
    public void FadeInCalm()
    {
        // Stopping first keeps an unfinished fade from fighting the new one; coroutines started by
        // name can only be matched this way.
        StopAllCoroutines();
        StartCoroutine("FadeOut", tense);
        StartCoroutine("FadeIn", calm);
    }

    // Stops all the music and plays the tense music
    public void FadeinTense()
    {
        StopAllCoroutines();
        StartCoroutine("FadeOut", calm);
        StartCoroutine("FadeIn", tense);
    }

    // Fade In coroutine
    private IEnumerator FadeIn(AudioSource source)
    {
        // Get max volume
        float maxVol = 0f;
        if (source == calm)
        {
            maxVol = maxVolCalm;
        }
        else if (source == tense)
        {
            maxVol = maxVolTense;
        }

        // Calculate an increment value
        float increment = (maxVol - source.volume) / (fadeDuration / 0.1f);

        // Increment volume until it reaches max volume
        while (source.volume < maxVol)
        {
            source.volume = Mathf.Min(source.volume + increment, maxVol);
            yield return new WaitForSeconds(.1f);
        }
    }

    // Does the reverse of FadeIn()
    private IEnumerator FadeOut(AudioSource source)
    {
        // Calculate an increment value
        float increment = source.volume / (fadeDuration / 0.1f);

        // Decrement the volume until zero
        while (source.volume > 0)
        {
            source.volume -= increment;
            yield return new WaitForSeconds(.1f);
        }
    }
}
