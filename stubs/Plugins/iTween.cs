// Stand-in for the iTween tweening plug-in: ShakePosition only, the call that Crayon.Scream makes.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 origin;
    private Vector3 amount;
    private float remaining;

    // Shakes the target's position within the amount for that time, then puts it back.
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.origin = target.transform.position;
        tween.amount = amount;
        tween.remaining = time;
    }

    void Update()
    {
        remaining -= Time.deltaTime;
        if (remaining <= 0)
        {
            transform.position = origin;
            Destroy(this);
            return;
        }
        transform.position = origin + new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z));
    }
}
