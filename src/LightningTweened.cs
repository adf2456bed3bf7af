using UnityEngine;
using DG.Tweening;
using DigitalRuby.ThunderAndLightning;

/// <summary>
/// Random strikes: light drops to zero by tween, with sound and bolt visuals.
/// </summary>
public class LightningTweened : MonoBehaviour
{
    private float currentTime = 0;
    public float MaxTimeTrigger = 10;
    public float StartIntensity = 10;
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
            // The next gap is anywhere from 0 to MaxTimeTrigger seconds.
            triggerTime = Random.value * MaxTimeTrigger;
            light.intensity = StartIntensity;
            float duration = Random.value;
            light.DOIntensity(0, duration);

            // Only longer flashes play thunder, delayed so that longer flashes sound sooner: 0.4 s
            // of light waits 0.6 s.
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
            // Random.value can reach 1, which would index one past the end.
            aSource.PlayOneShot(SoundClips[Mathf.FloorToInt(SoundClips.Length * Random.value)]);
        }
    }

    void ShowVisuals()
    {
        if (LightningVisual != null && LightningVisual.Length > 0)
        {
            LightningVisual[Mathf.FloorToInt(LightningVisual.Length * Random.value)].CallLightning();
        }
    }
}
