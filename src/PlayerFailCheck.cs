/*
 * Sends the player back to the last checkpoint behind a screen fade. Update starts the fade when
 * the body falls below YLevelToRespawn, and other code can start it through ReturnToCheckpoint.
 * The fade raises FadeImage's alpha to 1, moves the body to the stored checkpoint, then lowers the
 * alpha back to 0. CoroutineBuff marks a fade in progress, so Update does not restart it every
 * frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerFailCheck : MonoBehaviour
{
    [SerializeField] private GameObject MudSplash;
    [SerializeField] private float YLevelToRespawn = -100;
    [SerializeField] private float FadeSpeed = 10;
    [SerializeField] private Image FadeImage;

    private CameraCtrl CameraCtrl;
    private Rigidbody rb;
    private Vector3 currentCheckpoint = new Vector3();

    private Coroutine CoroutineBuff;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        CameraCtrl = FindAnyObjectByType<CameraCtrl>();

        // The starting position serves as the checkpoint until a trigger tagged Checkpoint is
        // entered.
        currentCheckpoint = transform.position;
    }

    private void Update()
    {
        if (CoroutineBuff == null && rb.transform.position.y < YLevelToRespawn)
        {
            ReturnToCheckpoint();
        }
    }

    public void ReturnToCheckpoint()
    {
        if (CoroutineBuff != null)
        {
            StopCoroutine(CoroutineBuff);
        }
        CoroutineBuff = StartCoroutine(LastCheckpointFade());
    }

    IEnumerator LastCheckpointFade()
    {
        CameraCtrl.SetTargetPoint(transform.position);
        // Starting from the image's current alpha lets a restarted fade continue from how dark the
        // screen already is. Unscaled time keeps the fade running during slow motion; with
        // FadeSpeed 10, each direction takes about 0.1 s.
        float timer = FadeImage.color.a;
        while (timer < 1)
        {
            timer += Time.unscaledDeltaTime * FadeSpeed;
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, timer);
            yield return null;
        }

        rb.position = currentCheckpoint;
        CameraCtrl.SetTargetPoint(Vector3.zero);
        while (timer > 0)
        {
            timer -= Time.unscaledDeltaTime * FadeSpeed;
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, timer);
            yield return null;
        }

        CoroutineBuff = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Checkpoint")
        {
            currentCheckpoint = other.transform.position;
        }
    }
}
