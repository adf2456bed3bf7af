/*
 * Flashes a light on a fixed cycle. Update waits Interval seconds after the last flash, then
 * starts a coroutine that drives the intensity from startIntensity toward endIntensity along curve
 * over Duration seconds. Enabling the component restarts the cycle, and disabling it stops Update
 * from starting new flashes.
 */
using UnityEngine;

public class Lightning : MonoBehaviour
{
    public Light targetLight;
    public float Interval;
    public float Duration;
    public float startIntensity;
    public float endIntensity;
    public AnimationCurve curve;
    private bool doLightning = false;
    private float startTime;
    private bool LightningStarted = false;

    private float intensityDiff;

    void OnEnable()
    {
        doLightning = true;
        startTime = Time.time;
        // A flash stopped by deactivation never reached EndLightning.
        LightningStarted = false;
        // Cached on enable. A curve output of 0 gives startIntensity and 1 gives endIntensity.
        intensityDiff = endIntensity - startIntensity;
    }

    void OnDisable()
    {
        doLightning = false;
    }

    void Update()
    {
        if (doLightning && !LightningStarted)
        {
            // enough time has passed since last things happened!
            if (Time.time > startTime + Interval)
            {
                StartCoroutine(LightningFlash());
                // Blocks further flashes until EndLightning clears the flag.
                LightningStarted = true;
            }
        }
    }

    System.Collections.IEnumerator LightningFlash()
    {
        float sTime = Time.time;
        while (Time.time < sTime + Duration)
        {
            // Progress through the flash from 0 to 1: 0.15 s into a 0.3 s flash samples the curve
            // at 0.5.
            float curTime = (Time.time - sTime) / Duration;
            float modifier = intensityDiff * curve.Evaluate(curTime);
            targetLight.intensity = startIntensity + modifier;

            yield return new WaitForEndOfFrame();
        }

        EndLightning();
        yield return 0;
    }

    void EndLightning()
    {
        // Restarts the interval from the end of the flash, so flashes start roughly Interval plus
        // Duration apart.
        startTime = Time.time;
        LightningStarted = false;
    }
}
