/*
 * Drives a timed random jitter by writing an offset into the CameraFollow on the same GameObject
 * every frame. Shake restarts the timer, and once the timer runs out the offset is reset to zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;
    
    private float shakeDuration = 0f;
    private float shakeMagnitude = 0f;
    private float shakeTimer = 0f;
    
    private CameraFollow cameraFollow;
    
    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }
    
    void Start()
    {
        cameraFollow = GetComponent<CameraFollow>();
    }
    
    public void Shake(float duration, float magnitude)
    {
        shakeDuration = duration;
        shakeMagnitude = magnitude;
        shakeTimer = duration;
    }
    
    void Update()
    {
        if (shakeTimer > 0)
        {
            // Time.deltaTime is scaled, so the countdown stops while timeScale is 0.
            shakeTimer -= Time.deltaTime;
            
            // Each axis gets an independent value between -magnitude and +magnitude.
            float x = Random.Range(-1f, 1f) * shakeMagnitude;
            float y = Random.Range(-1f, 1f) * shakeMagnitude;
            
            if (cameraFollow != null)
            {
                cameraFollow.SetShakeOffset(new Vector3(x, y, 0));
            }
        }
        else if (cameraFollow != null)
        {
            cameraFollow.SetShakeOffset(Vector3.zero);
        }
    }
}
