using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sums the counts triggered during the last 60 seconds of Time.time.
/// </summary>
public class EventCounter
{
    const float WINDOW = 60f;

    Queue<KeyValuePair<float, int>> events = new Queue<KeyValuePair<float, int>> ();
    long sum = 0;

    public long LastMinute {
        get {
            while (events.Count > 0 && events.Peek ().Key <= Time.time - WINDOW) {
                sum -= events.Dequeue ().Value;
            }
            return sum;
        }
    }

    public void Start ()
    {
        events.Clear ();
        sum = 0;
    }

    public void Trigger (int count)
    {
        events.Enqueue (new KeyValuePair<float, int> (Time.time, count));
        sum += count;
    }
}
