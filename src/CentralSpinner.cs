/*
 * Spins a central body around its Z axis, carries attached satellites as children and captures new
 * satellites that enter its trigger. Game sets NumOfSatellites, Speed, Speeds and TimeIntervals
 * and then calls Reset, which rebuilds the starting ring and the optional speed schedule. While
 * the game is not over, Update advances the rotation and steps through the schedule. Every frame
 * it also redraws each satellite's line to the centre. OnVictory and FoldDown animate the attached
 * satellites away when a round ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class CentralSpinner : MonoBehaviour
{
    public float Speed = 90;
    public int NumOfSatellites;

    public SphereCollider MainCollider;
    /// <summary>
    /// Holds both the ring satellites made in Reset and those captured in OnTriggerEnter, and Reset
    /// destroys all of them.
    /// </summary>
    List<GameObject> LinkedSatellites = new List<GameObject>();

    private float Angle;

    public int[] Speeds;
    public float[] TimeIntervals;

    int SpeedIntervalIndex;
    int SpeedIntervalsCount;
    float SpeedSwitchTimer;

	public void Reset()
    {
        foreach(GameObject linked in LinkedSatellites)
        {
            Destroy(linked);
        }

        LinkedSatellites.Clear();

        for (int i = 0; i < NumOfSatellites; i++)
        {
            GameObject linked = Instantiate(Resources.Load<GameObject>("Satellite"));

            // Spaces satellites evenly on the collider radius: with 4, the angles 0, π/2, π and
            // 3π/2 give (r,0), (0,r), (-r,0) and (0,-r).
            float angle = i / (float)NumOfSatellites * Mathf.PI * 2;
            linked.transform.SetParent(transform);
            linked.transform.localPosition = new Vector3(Mathf.Cos(angle)* MainCollider.radius, Mathf.Sin(angle)* MainCollider.radius, 0);

            LinkedSatellites.Add(linked);
        }


        SpeedIntervalsCount = 0;
        // The schedule is used only when both arrays are non-empty and the same length; otherwise
        // the count stays 0 and Speed keeps the value already set.
        if (TimeIntervals != null && TimeIntervals.Length > 0 &&
            Speeds != null && Speeds.Length > 0 &&
            Speeds.Length == TimeIntervals.Length)
        {
            SpeedIntervalsCount = Speeds.Length;
            Speed = Speeds[0];
            SpeedSwitchTimer = TimeIntervals[0];
            SpeedIntervalIndex = 0;
        }
    }

    public void OnVictory()
    {
        // A speed of 0 also makes OnTriggerEnter ignore further hits.
        Speed = 0;

        foreach (GameObject linked in LinkedSatellites)
        {
            linked.GetComponent<Satellite>().OnVictory();
            // Pushes each satellite outward by ten times its offset from the centre over 3
            // seconds.
            iTween.MoveBy(linked, iTween.Hash("amount", linked.transform.localPosition * 10, "time", 3));
        }
    }
    

	void Start () {
        Reset(); // to start
	}
	
	void Update () {
        if (!Game.Instance().IsGameOver())
        {
            // Angle is in degrees, and a negative Speed reverses the spin; at Speed 90 and 60
            // frames per second, each frame adds 1.5 degrees.
            Angle += Speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0, 0, Angle);

            SpeedSwitchTimer -= Time.deltaTime;
            if (SpeedIntervalsCount > 0 && SpeedSwitchTimer <= 0)
            {
                // Wraps around: with Speeds {90, 36} and TimeIntervals {3, 1}, the speed is 90 for
                // 3 s, then 36 for 1 s, then 90 again. Any overshoot past zero is dropped.
                SpeedIntervalIndex = (SpeedIntervalIndex + 1) % SpeedIntervalsCount;
                Speed = Speeds[SpeedIntervalIndex];
                SpeedSwitchTimer = TimeIntervals[SpeedIntervalIndex];
            }
        }

        // Update LineRenderers
        
        foreach (GameObject satellite in LinkedSatellites)
        {
            // Uses world positions and keeps updating after game over, so the lines follow the
            // animated satellites.
            LineRenderer line = satellite.GetComponent<LineRenderer>();
            if (line != null)
            {
                line.SetPosition(0, satellite.transform.position);
                line.SetPosition(1, transform.position);
            }
        }
	}

    public void FoldDown()
    {
        foreach (GameObject satellite in LinkedSatellites)
        {
            satellite.GetComponent<Satellite>().OnGameOver();
            // Every satellite heads to a point 15 units below the spinner over 1 second.
            iTween.MoveTo(satellite, iTween.Hash("position", transform.position + new Vector3(0, -15, 0), "time", 1));
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Hits are ignored during a pause, after game over, and after victory, when Speed is 0.
        if (!Game.Instance().gameIsRun())
            return;

        if (Game.Instance().IsGameOver()||Speed == 0)
            return;

        Satellite satellite = collider.gameObject.GetComponent<Satellite>();

        // The Contains check stops ring satellites and already captured ones from being counted.
        // Reparenting makes a captured satellite rotate with the spinner.
        if (!LinkedSatellites.Contains(collider.gameObject)
            &&satellite != null)
        {
            LinkedSatellites.Add(collider.gameObject);
            collider.gameObject.transform.SetParent(transform);
            
            satellite.OnAttached();
            Game.Instance().PinAttached();
        }
    }

    
}
