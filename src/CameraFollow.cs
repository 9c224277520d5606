/*
 * Each LateUpdate moves the camera part of the way toward the target plus a fixed offset, then
 * adds the shake offset that CameraShake supplies.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [Header("Target")]
    public Transform target;
    
    [Header("Settings")]
    public float smoothSpeed = 0.125f;
    public Vector3 offset = new Vector3(0, 0, -10);
    
    private Vector3 targetPosition;
    
    // Для тряски камеры
    private Vector3 shakeOffset = Vector3.zero;
    
    void LateUpdate()
    {
        if (target == null) return;
        
        // Позиция без тряски
        targetPosition = target.position + offset;
        
        // Плавное движение с тряской
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, targetPosition, smoothSpeed);
        // With smoothSpeed 0.125, a camera at x 0 and a target at x 10 moves to x 1.25 this frame.
        transform.position = smoothedPosition + shakeOffset;
    }
    
    // Установка смещения от тряски
    public void SetShakeOffset(Vector3 offset)
    {
        shakeOffset = offset;
    }
}
