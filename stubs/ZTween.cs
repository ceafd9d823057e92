// Stand-in for the ZTween tween library: moves an object's localPosition over frames, then calls
// back once.
using System;
using UnityEngine;

public class ZTween : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    float duration;
    float elapsed;
    Action done;

    public static ZTween use(GameObject obj)
    {
        return obj.AddComponent<ZTween>();
    }

    public ZTween moveTo(Vector3 position, float seconds)
    {
        from = transform.localPosition;
        to = position;
        duration = seconds;
        return this;
    }

    public ZTween call(Action action)
    {
        done = action;
        return this;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
        transform.localPosition = new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
        if (t >= 1f)
        {
            Destroy(this);
            done?.Invoke();
        }
    }
}
