/*
 * Plays the attached particle system at random intervals: Init schedules Emit after a delay
 * between minTime and maxTime, and each Emit plays the system and schedules itself again.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RandomParticleInvoker : MonoBehaviour
{
    private float minTime = 0.0f;
    private float maxTime = 0.0f;

    public void Init(float minTime, float maxTime)
    {
        this.minTime = minTime;
        this.maxTime = maxTime;
        Invoke("Emit", Random.Range(minTime, maxTime));
    }

    private void Emit()
    {
        gameObject.GetComponent<ParticleSystem>().Play();
        Invoke("Emit", Random.Range(minTime, maxTime));
    }
}
