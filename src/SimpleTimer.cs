/*
 * Works as a stopwatch component: while running, Update adds each frame's Time.deltaTime to
 * counter, and the component is disabled whenever stopped so Update is not called.
 */
using UnityEngine;

public class SimpleTimer : MonoBehaviour {

    public float elapsedTime { get { return counter; } }

    private bool start;
    private float counter;

    private void Awake()
    {
        Reset();
    }

    private void Update()
    {
        if (start) { counter += Time.deltaTime; }
    }

    public void StartTimer()
    {
        if (!start)
        {
            start = true;
            counter = 0f;
            enabled = true;
        }
    }

    public float Stop()
    {
        if (start) { start = false; enabled = false; }
        return counter;
    }

    public void Pause()
    {
        if (start) { start = false; enabled = false; }
    }

    public void Resume()
    {
        // Resume keeps counter, whereas StartTimer zeroes it.
        if (!start) { start = true; enabled = true; }
    }

    public void Reset()
    {
        start = false; counter = 0f; enabled = false;
    }
}
