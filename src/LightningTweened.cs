/*
 * Fires lightning at random times. When a random wait elapses it sets the light to StartIntensity,
 * fades it to zero with a DOTween tween, sometimes schedules a thunder clip, and calls one
 * randomly chosen bolt effect.
 */
using UnityEngine;
using DG.Tweening;
using DigitalRuby.ThunderAndLightning;

public class LightningTweened : MonoBehaviour
{
    private float currentTime = 0;
    public float MaxTimeTrigger = 10;
    public float StartIntensity = 10;
    /// <summary>
    /// Starts at 1, so the first strike comes about one second in. After that, each wait is a
    /// random value between 0 and MaxTimeTrigger.
    /// </summary>
    private float triggerTime = 1;
    private Light light;
    AudioSource aSource;
    public AudioClip[] SoundClips;
    public LightningBoltPrefabScriptBase[] LightningVisual;

    void Start()
    {
        light = GetComponent<Light>();
        aSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        currentTime += Time.deltaTime;

        if (currentTime > triggerTime)
        {
            triggerTime = Random.value * MaxTimeTrigger;
            light.intensity = StartIntensity;
            // The fade lasts a random 0 to 1 seconds. Only fades longer than 0.3 s get thunder,
            // delayed by 1 minus the fade length: a 0.8 s fade plays the sound after 0.2 s.
            float duration = Random.value;
            light.DOIntensity(0, duration);

            if (duration > .3)
            {
                Invoke("PlaySound", 1 - duration);
            }

            ShowVisuals();
            currentTime = 0;
        }
    }

    void PlaySound()
    {
        if (aSource != null && SoundClips.Length > 0)
        {
            aSource.PlayOneShot(SoundClips[Random.Range(0, SoundClips.Length)]);
        }
    }

    void ShowVisuals()
    {
        if (LightningVisual != null && LightningVisual.Length > 0)
        {
            LightningVisual[Random.Range(0, LightningVisual.Length)].CallLightning();
        }
    }
}
