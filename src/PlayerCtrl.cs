/*
 * Moves a Rigidbody player by impulses. Each frame Update reads AnyInput and, while not locked, a
 * press calls whichever hop routine PlayerHopJump points at; outside the tutorial, a held input
 * starts a slow-motion charged jump. On the ground a hop pushes along MainDirection. In the air,
 * TrajectoryPredictor reports the player's nearest point on the last predicted arc as a percent,
 * and that percent picks a reversal, a high jump or a long hop. Every impulse is passed back to
 * TrajectoryPredictor, so the drawn arc and later air checks follow the new path. TutorialNextLeg
 * swaps this hop routine and the predictor's dot colouring together.
 */
using System.Collections;
using UnityEngine;

public class PlayerCtrl : MonoBehaviour
{
    [SerializeField] private float force = 5;
    [SerializeField] private float height = 1;
    [SerializeField] private float range = .5f;
    [SerializeField] private float TurnSpeed = 1;
    [SerializeField] private GameObject TurnParticle;
    [SerializeField] private GameObject LongHopParticle;
    /// <summary>
    /// Until TutorialNextLeg(-2) clears this, Update never starts the hold-to-charge jump.
    /// </summary>
    public bool inTutorial = true;

    private AnyInput AnyInput;
    private SoundManager SoundManager;
    private Rigidbody rb;
    private Animator anim;
    private TrajectoryPredictor Trajectory;
    /// <summary>
    /// Base impulse direction. Its z component is multiplied by PlayerDirection, so it points one
    /// way for Right and the other way for Left.
    /// </summary>
    [SerializeField] private Vector3 MainDirection;

    private Coroutine HoldingCoroutine;
    /// <summary>
    /// Stored as ±1 so that casting to int gives a sign, which flips the z of jumps and the yaw in
    /// RotatePlayer.
    /// </summary>
    private RotateDirection PlayerDirection = RotateDirection.Right;
    private delegate void PlayerHopJumpDelegate();
    /// <summary>
    /// Set by TutorialNextLeg. Start assigns it before the first Update, so the Invoke in Update
    /// has a target.
    /// </summary>
    private PlayerHopJumpDelegate PlayerHopJump;
    private enum RotateDirection
    {
        Right = 1,
        Left = -1,
        Opposite = 0,
    }

    /// <summary>
    /// Set by LockPlayer and cleared by UnLockPlayer. While it is true, Update ignores input and
    /// Holding ends without its impulse.
    /// </summary>
    private bool Locked;

    private void Start()
    {
        AnyInput = FindAnyObjectByType<AnyInput>();
        SoundManager = FindAnyObjectByType<SoundManager>();

        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        Trajectory = GetComponentInChildren<TrajectoryPredictor>();
        // Begins in tutorial leg 0, which only allows hops from the ground.
        TutorialNextLeg(0);
    }

    private void Update()
    {
        // While time is paused at scale 0, the animator flag, the rotation and all input are
        // skipped.
        if (Time.timeScale > 0)
        {
            if (IsOnGround())
            {
                anim.SetBool("inAir", false);
            }
            else
            {
                anim.SetBool("inAir", true);
            }

            RotatePlayer();

            if (!Locked)
            {
                if (AnyInput.ButtonDown)
                {
                    // A single press runs the current leg's hop, so which air actions exist
                    // depends on the tutorial leg.
                    PlayerHopJump.Invoke();
                }

                if (!inTutorial)
                {
                    // The null check keeps one charge coroutine at a time; Holding clears the
                    // field when it ends.
                    if (AnyInput.Holding && HoldingCoroutine == null)
                    {
                        HoldingCoroutine = StartCoroutine(Holding());
                    }
                }
            }
        }
    }

    private void HopJump()
    {
        // Example: MainDirection (0, 1, 1) with Left becomes (0, 1, -1).
        Vector3 result = MainDirection;
        result.z *= (int)PlayerDirection;

        if (IsOnGround())
        {
            result *= force;
            anim.SetTrigger("hop");
            SoundManager.PlayerJump();
        }
        else
        {
            // Samples one unit below the player and gets its percent position along the last
            // predicted arc. A result of -1 means no arc exists yet, and the unscaled direction is
            // then used as the impulse.
            float position = Trajectory.CheckTrajectoryPosition(transform.position + Vector3.down);
            if (position >= 0)
            {
                if (position <= 20)
                {
                    // First 20 percent of the arc: multiplying by -1 swaps Right and Left, and
                    // both velocity and impulse are zeroed. The player stops and RotatePlayer
                    // turns them round over the next frames.
                    PlayerDirection = (RotateDirection)((int)PlayerDirection * (-1));
                    rb.linearVelocity = Vector3.zero;
                    result = Vector3.zero;
                    SoundManager.PlayerTurn();
                }
                else if (position > 20 && position < 60)
                {
                    // 20 to 60 percent: velocity is cleared and the jump goes straight up by
                    // force, plus 5 along the facing z, without using MainDirection.
                    anim.SetTrigger("turn");
                    Destroy(Instantiate(TurnParticle, transform.position, Quaternion.identity), 1);
                    rb.linearVelocity = Vector3.zero;
                    result = Vector3.up * force + Vector3.forward * (int)PlayerDirection * 5;
                    SoundManager.PlayerHighJump();
                }
                else if (position >= 60)
                {
                    anim.SetTrigger("hop");
                    Destroy(Instantiate(LongHopParticle, transform.position, Quaternion.identity), 1);
                    // From 60 percent on, the multiplier grows with falling speed. Example:
                    // falling at 15 units per second gives 1.5, so the impulse is 1.5 × force and
                    // the sound plays at pitch 1.5. At zero vertical speed the impulse is zero.
                    float recoverMult = -rb.linearVelocity.y / 10f;
                    result = result * force * recoverMult;
                    SoundManager.PlayerFurtherJump(recoverMult);
                }
            }
        }
        // Runs for every branch, including the zero-impulse reversal, so the arc is redrawn even
        // from a stopped body.
        rb.AddForce(result, ForceMode.Impulse);
        Trajectory.PredictTrajectory(rb, result);
    }

    /// <summary>
    /// Tutorial leg 0: only ground hops work. Presses in the air do nothing and leave the arc
    /// unchanged.
    /// </summary>
    private void HopJumpTutorial0()
    {
        Vector3 result = MainDirection;
        result.z *= (int)PlayerDirection;

        if (IsOnGround())
        {
            result *= force;
            anim.SetTrigger("hop");
            rb.AddForce(result, ForceMode.Impulse);
            Trajectory.PredictTrajectory(rb, result);
            SoundManager.PlayerJump();
        }
    }

    /// <summary>
    /// Tutorial leg 1: ground hops plus the long hop from 60 percent on. Earlier air presses apply
    /// only the unscaled direction.
    /// </summary>
    private void HopJumpTutorial1()
    {
        Vector3 result = MainDirection;
        result.z *= (int)PlayerDirection;

        if (IsOnGround())
        {
            result *= force;
            anim.SetTrigger("hop");
            SoundManager.PlayerJump();
        }
        else
        {
            float position = Trajectory.CheckTrajectoryPosition(transform.position + Vector3.down);
            if (position >= 0)
            {
                if (position >= 60)
                {
                    anim.SetTrigger("hop");
                    Destroy(Instantiate(LongHopParticle, transform.position, Quaternion.identity), 1);
                    float recoverMult = -rb.linearVelocity.y / 10f;
                    result = result * force * recoverMult;
                    SoundManager.PlayerFurtherJump(recoverMult);
                }
            }
        }
        rb.AddForce(result, ForceMode.Impulse);
        Trajectory.PredictTrajectory(rb, result);
    }

    /// <summary>
    /// Tutorial leg 2: like HopJump, but without the reversal in the first 20 percent.
    /// </summary>
    private void HopJumpTutorial2()
    {
        Vector3 result = MainDirection;
        result.z *= (int)PlayerDirection;
        if (IsOnGround())
        {
            result *= force;
            anim.SetTrigger("hop");
            SoundManager.PlayerJump();
        }
        else
        {
            float position = Trajectory.CheckTrajectoryPosition(transform.position + Vector3.down);
            if (position >= 0)
            {
                if (position > 20 && position < 60)
                {
                    anim.SetTrigger("turn");
                    Destroy(Instantiate(TurnParticle, transform.position, Quaternion.identity), 1);
                    rb.linearVelocity = Vector3.zero;
                    result = Vector3.up * force + Vector3.forward * (int)PlayerDirection * 5;
                    SoundManager.PlayerHighJump();
                }
                else if (position >= 60)
                {
                    anim.SetTrigger("hop");
                    Destroy(Instantiate(LongHopParticle, transform.position, Quaternion.identity), 1);
                    float recoverMult = -rb.linearVelocity.y / 10f;
                    result = result * force * recoverMult;
                    SoundManager.PlayerFurtherJump(recoverMult);
                }
            }
        }
        rb.AddForce(result, ForceMode.Impulse);
        Trajectory.PredictTrajectory(rb, result);
    }

    /// <summary>
    /// Legs 0, 1 and 2 pick the tutorial hops, -1 picks the full HopJump, and -2 only enables
    /// charged jumps; any other value changes nothing. Each hop change also switches the predictor
    /// to the matching dot colouring.
    /// </summary>
    public void TutorialNextLeg(int leg)
    {
        switch (leg)
        {
            case -1:
                PlayerHopJump = HopJump;
                Trajectory.TutorialLeg(-1);
                break;
            case -2:
                inTutorial = false;
                break;
            case 0:
                PlayerHopJump = HopJumpTutorial0;
                Trajectory.TutorialLeg(0);
                break;
            case 1:
                PlayerHopJump = HopJumpTutorial1;
                Trajectory.TutorialLeg(1);
                break;
            case 2:
                PlayerHopJump = HopJumpTutorial2;
                Trajectory.TutorialLeg(2);
                break;
        }
    }

    private void RotatePlayer()
    {
        // Right (1) aims at yaw -90 and Left (-1) at +90. Lerp eases toward that yaw each frame,
        // faster with a higher TurnSpeed.
        Quaternion targetRotation = Quaternion.Euler(new Vector3(0, -90 * (int)PlayerDirection, 0));
        rb.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * TurnSpeed);
    }

    /// <summary>
    /// Zeroes velocity once; from then on Update skips all input until UnLockPlayer is called.
    /// </summary>
    public void LockPlayer(Vector3 target)
    {
        Locked = true;
        rb.linearVelocity = Vector3.zero;
    }

    public void UnLockPlayer()
    {
        Locked = false;
    }

    /// <summary>
    /// Charged jump: while the input is held, time runs at a tenth of normal speed and the arc is
    /// redrawn each frame for the current strength. Releasing applies the last strength as one
    /// impulse.
    /// </summary>
    IEnumerator Holding()
    {
        float _time = 0;

        Vector3 result = MainDirection;

        while (AnyInput.Holding)
        {
            // Locking mid-charge ends the loop, and the check after the loop then skips the
            // impulse.
            if (Locked) { break; }

            Time.timeScale = .1f;
            result = MainDirection;
            result.z *= (int)PlayerDirection;
            // Strength follows a sine in scaled time: 1 at the start, 3 at 0.5, 1 again at 1, and
            // -1 at 1.5, which reverses the jump. It is computed before the increment, so the
            // first frame uses 1. Because _time advances by scaled deltaTime at 0.1 scale,
            // reaching 0.5 takes about five real seconds.
            float forceMult = Mathf.Sin(_time * Mathf.PI) * 2 + 1;
            _time += Time.deltaTime;
            result = result * force * forceMult;
            Trajectory.PredictTrajectory(rb, result);
            yield return null;
        }
        // Restores normal speed however the loop ended, including by a lock.
        Time.timeScale = 1;
        if (!Locked) { rb.AddForce(result, ForceMode.Impulse); }

        HoldingCoroutine = null;
    }

    /// <summary>
    /// Casts two downward rays of length height, placed range in front of and behind the player
    /// along world z; a hit on either counts as ground. The lines drawn for the Scene view are red
    /// on a hit and yellow on a miss.
    /// </summary>
    private bool IsOnGround()
    {
        bool groundTouch = false;
        RaycastHit hit;
        Vector3 position = transform.position + Vector3.forward * range;
        if (Physics.Raycast(position, Vector3.down, out hit, height))
        {
            Debug.DrawLine(position, hit.point, Color.red);
            groundTouch = true;
        }
        else
        {
            Debug.DrawLine(position, position + Vector3.down * height, Color.yellow);
        }

        position = transform.position - Vector3.forward * range;
        if (Physics.Raycast(position, Vector3.down, out hit, height))
        {
            Debug.DrawLine(position, hit.point, Color.red);
            groundTouch = true;
        }
        else
        {
            Debug.DrawLine(position, position + Vector3.down * height, Color.yellow);
        }
        return groundTouch;
    }
}
