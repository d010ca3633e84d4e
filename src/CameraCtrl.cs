using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
    [SerializeField] private Vector3 Offset = new Vector3(-10, 3, 0);

    private Transform Player;
    private Vector3 TargetPoint;

    private void Start()
    {
        Player = FindAnyObjectByType<PlayerCtrl>().transform;
    }

    private void LateUpdate()
    {
        transform.position = (TargetPoint == Vector3.zero ? Player.position : TargetPoint) + Offset;
    }

    // Holds the camera at the point; Vector3.zero follows the player again
    public void SetTargetPoint(Vector3 point)
    {
        TargetPoint = point;
    }
}
