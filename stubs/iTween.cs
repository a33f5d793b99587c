// A small working replacement of iTween (outside code): MoveTo and MoveBy move an object linearly over
// their time, frame by frame; a new move of an object replaces the one that it had.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to, amount;
    float time, done;
    bool by;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // "position": a Vector3 or a Transform.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args).to = args["position"] is Transform place ? place.position : (Vector3)args["position"];
    }

    // "amount": in the object's own axes.
    public static void MoveBy(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args);
        tween.amount = (Vector3)args["amount"];
        tween.by = true;
    }

    static iTween Launch(GameObject target, Hashtable args)
    {
        Destroy(target.GetComponent<iTween>());
        iTween tween = target.AddComponent<iTween>();
        tween.from = target.transform.position;
        tween.time = Convert.ToSingle(args["time"]);
        return tween;
    }

    void Update()
    {
        float before = done;
        done = Math.Min(done + Time.deltaTime / time, 1);
        if (by) transform.Translate(amount * (done - before));
        else transform.position = from + (to - from) * done;
        if (done >= 1) Destroy(this);
    }
}
