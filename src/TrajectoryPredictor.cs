/*
 * Predicts and draws a flight arc. PredictTrajectory steps the body's motion under gravity and
 * damping until it hits something, stores the points and sets them on a LineRenderer. It then
 * places pooled dots on those points through the current colouring routine, which TutorialLeg
 * picks. The colouring routines shade dots by percent along the arc, using the same 20 and 60
 * cut-offs that the player's air actions read back through CheckTrajectoryPosition. After each
 * prediction, a timer fades all dots out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrajectoryPredictor : MonoBehaviour
{
    [SerializeField] private GameObject DotPrefab;
    /// <summary>
    /// Also sets the size of the dot pool made in Start. An arc never has more points than this, so
    /// AllDots can be indexed by point; changing it after Start breaks that match.
    /// </summary>
    [SerializeField] private int segments = 50;
    [SerializeField] private float timeStep = 0.1f;
    [SerializeField] private float timeBeforeFade = 2f;

    private LineRenderer lineRenderer;

    private List<GameObject> AllDots = new List<GameObject>();
    private Vector3[] currentTrajectory = new Vector3[0];
    /// <summary>
    /// Length of the previous arc, so the colouring routines can park the dots that a shorter new
    /// arc no longer uses.
    /// </summary>
    private int previousTrajectoryLength;

    private delegate void DrawingTrajectoryDelegate();
    private DrawingTrajectoryDelegate DrawingTrajectory;

    private void Start()
    {
        // Matches the player's starting tutorial leg 0.
        DrawingTrajectory = MakeDotsTutorial0;

        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.useWorldSpace = true;
        for (int i = 0; i < segments; i++)
        {
            AllDots.Add(Instantiate(DotPrefab));
        }
    }

    public void PredictTrajectory(Rigidbody rb, Vector3 initialForce)
    {
        float mass = rb.mass;
        float drag = rb.linearDamping;
        List<Vector3> points = new List<Vector3>();
        // The impulse is added to the current velocity and the sum is divided by mass; with mass
        // 1, that is the velocity right after the jump.
        Vector3 velocity = (initialForce + rb.linearVelocity) / mass;
        Vector3 position = rb.position;
        points.Add(position);

        // Euler steps of timeStep each: with 50 segments at 0.1 s, this covers up to 4.9 s of
        // flight.
        for (int i = 0; i < segments - 1; i++)
        {
            velocity += Physics.gravity * timeStep;
            // Each step removes drag × timeStep of the velocity. The factor is clamped at zero, so
            // a large drag stops the motion instead of reversing it.
            float dragFactor = 1f - drag * timeStep;
            if (dragFactor < 0f)
            {
                dragFactor = 0f;
            }

            velocity *= dragFactor;
            position += velocity * timeStep;
            points.Add(position);
            // Casts along each new segment. The first hit on anything not tagged Player ends the
            // arc, keeping the point that lies past the hit.
            if (Physics.Raycast(points[i], (position - points[i]).normalized, out var hitInfo, Vector3.Distance(points[i], position)) && hitInfo.collider.tag != "Player")
            {
                break;
            }
        }

        // Saved before overwriting, so the dot routine knows how many dots the old arc used.
        previousTrajectoryLength = currentTrajectory.Length;
        currentTrajectory = points.ToArray();
        lineRenderer.positionCount = points.Count;
        lineRenderer.SetPositions(currentTrajectory);
        DrawingTrajectory();

        // Restarting the fade keeps the arc fully visible for timeBeforeFade after every
        // prediction; while a jump is charging, this happens every frame.
        StopAllCoroutines();
        StartCoroutine(FadeAwayTrajectory());
    }

    public void TutorialLeg(int leg)
    {
        switch (leg)
        {
            case -1:
                DrawingTrajectory = MakeDots;
                break;
            case 0:
                DrawingTrajectory = MakeDotsTutorial0;
                break;
            case 1:
                DrawingTrajectory = MakeDotsTutorial1;
                break;
            case 2:
                DrawingTrajectory = MakeDotsTutorial2;
                break;
        }
    }

    private void MakeDots()
    {
        for (int i = 0; i < currentTrajectory.Length; i++)
        {
            AllDots[i].transform.position = currentTrajectory[i];
            GameObject d = AllDots[i];

            // Dividing i by length/100 gives the percent along the arc. Example: with 40 points,
            // dot 8 is at 20, dot 9 at 22.5 and dot 24 at 60. These bands match HopJump's air
            // branches.
            float point = currentTrajectory.Length / 100f;
            point = i / point;
            if (point <= 20)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.9339623f, 0.4197723f, 0.1630028f, 1);
            }
            else if (point > 20 && point < 60)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.9607843f, 0.9545149f, 0.2235294f, 1);
            }
            else if (point >= 60)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.945098f, 0.5496351f, 1);
            }
        }

        for (int i = currentTrajectory.Length; i < previousTrajectoryLength; i++)
        {
            // Dots beyond the new arc go back to the prefab's position.
            AllDots[i].transform.position = DotPrefab.transform.position;
        }
    }

    private void MakeDotsTutorial0()
    {
        for (int i = 0; i < currentTrajectory.Length; i++)
        {
            AllDots[i].transform.position = currentTrajectory[i];
            AllDots[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
        }

        for (int i = currentTrajectory.Length; i < previousTrajectoryLength; i++)
        {
            AllDots[i].transform.position = DotPrefab.transform.position;
        }
    }

    private void MakeDotsTutorial1()
    {
        for (int i = 0; i < currentTrajectory.Length; i++)
        {
            AllDots[i].transform.position = currentTrajectory[i];
            GameObject d = AllDots[i];

            float point = currentTrajectory.Length / 100f;
            point = i / point;
            // Only the band from 60 percent is coloured, matching the only air action of tutorial
            // leg 1.
            if (point >= 60)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.945098f, 0.5496351f, 1);
            }
            else
            {
                d.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
        }

        for (int i = currentTrajectory.Length; i < previousTrajectoryLength; i++)
        {
            AllDots[i].transform.position = DotPrefab.transform.position;
        }
    }

    private void MakeDotsTutorial2()
    {
        for (int i = 0; i < currentTrajectory.Length; i++)
        {
            AllDots[i].transform.position = currentTrajectory[i];
            GameObject d = AllDots[i];

            float point = currentTrajectory.Length / 100f;
            point = i / point;
            // The middle and last bands are coloured, matching tutorial leg 2, which has no
            // reversal.
            if (point > 20 && point < 60)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.9607843f, 0.9545149f, 0.2235294f, 1);
            }
            else if (point >= 60)
            {
                d.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.945098f, 0.5496351f, 1);
            }
            else
            {
                d.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
            }
        }

        for (int i = currentTrajectory.Length; i < previousTrajectoryLength; i++)
        {
            AllDots[i].transform.position = DotPrefab.transform.position;
        }
    }

    IEnumerator FadeAwayTrajectory()
    {
        // Both the wait and the fade run in scaled time, so slow motion stretches them; alpha
        // drops by 1 per second of game time.
        yield return new WaitForSeconds(timeBeforeFade);

        float alpha = 1;
        while (alpha > 0)
        {
            alpha -= Time.deltaTime;
            foreach (var dot in AllDots)
            {
                var spriteRenderer = dot.GetComponent<SpriteRenderer>();
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Scans for the stored point nearest to position and returns it as a percent along the arc,
    /// using the same formula as the dot colouring. Returns -1 if nothing has been predicted yet,
    /// and ties keep the earlier point. Example: 50 points with nearest index 15 gives 30, which is
    /// the middle band.
    /// </summary>
    public float CheckTrajectoryPosition(Vector3 position)
    {
        if (currentTrajectory.Length == 0)
        {
            return -1;
        }

        int point = 0;
        float closest = Vector3.Distance(position, currentTrajectory[point]);

        for (int i = 1; i < currentTrajectory.Length; i++)
        {
            float distance = Vector3.Distance(position, currentTrajectory[i]);
            if (distance < closest)
            {
                point = i;
                closest = distance;
            }
        }

        float pointsPerPercent = currentTrajectory.Length / 100f;
        return point / pointsPerPercent;
    }
}
