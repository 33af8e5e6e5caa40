using UnityEngine;

/// <summary>
/// Shakes the camera while the static shakeDuration is positive, so any script can start a shake by
/// setting it.
/// </summary>
public class CameraShake : MonoBehaviour
{
    // Transform of the camera to shake. Grabs the gameObject's transform
    // if null.
    public Transform camTransform;

    // How long the object should shake for.
    public static float shakeDuration = 0f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    Vector3 originalPos;

    void Start() {

        // Clears any duration left over from an earlier scene because the field is static.
        shakeDuration = 0f;
    }//*

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // Rest position is captured on enable; every frame offsets from it, so the shake never
        // drifts.
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            shakeDuration -= Time.deltaTime * decreaseFactor;

        }
        else
        {
            shakeDuration = 0f;
            // Snaps back exactly once the timer runs out.
            camTransform.localPosition = originalPos;
        }
    }
}
