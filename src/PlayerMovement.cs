/*
 * Reads the keyboard axes each frame into a normalized direction and feeds the animator a speed
 * and the last non-zero facing. It also times footstep sounds while moving and toggles a Light2D
 * flashlight with F. The direction is stored in a field in Update and applied in FixedUpdate
 * through Rigidbody2D.MovePosition. ScareManager and ShadowAI react to a Light2D's enabled flag,
 * so toggling it here is what they respond to when they hold this same light.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 5f;

    [Header("Flashlight")]
    public UnityEngine.Rendering.Universal.Light2D flashlight;

    [Header("Footstep Settings")]
    public float footstepInterval = 0.5f;

    private Rigidbody2D rb;
    private Vector2 movement;
    private Animator animator;

    private bool isLightOn;
    private float footstepTimer;
    private bool wasMoving;

    // Последнее направление взгляда игрока
    private Vector2 lastDirection = Vector2.down; // По умолчанию смотрит вниз

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();

        if (flashlight != null)
        {
            flashlight.enabled = false;
            isLightOn = false;
        }
    }

    void Update()
    {
        // Движение
        movement.x = Input.GetAxisRaw("Horizontal");
        movement.y = Input.GetAxisRaw("Vertical");
        // Normalizing keeps diagonals from being faster: (1, 1) becomes about (0.707, 0.707),
        // length 1. As a result, Speed below is 0 when idle and 1 when moving.
        movement = movement.normalized;

        // Сохраняем последнее РЕАЛЬНОЕ движение (не ноль)
        if (movement != Vector2.zero)
        {
            lastDirection = movement;
        }

        if (animator != null)
        {
            animator.SetFloat("Speed", movement.sqrMagnitude);
            // Передаём последнее направление, чтобы стоял в нужную сторону
            animator.SetFloat("Horizontal", lastDirection.x);
            animator.SetFloat("Vertical", lastDirection.y);
        }

        // Звук шагов
        if (movement != Vector2.zero)
        {
            footstepTimer -= Time.deltaTime;
            // The timer is zeroed whenever the player stops, so the first step plays on the first
            // moving frame and then once per footstepInterval (0.5 s by default).
            if (footstepTimer <= 0)
            {
                PlayFootstep();
                footstepTimer = footstepInterval;
            }
            wasMoving = true;
        }
        else
        {
            footstepTimer = 0;
            // wasMoving makes StopFootstep fire once, on the switch from moving to idle, instead
            // of on every idle frame.
            if (wasMoving)
            {
                StopFootstep();
                wasMoving = false;
            }
        }

        // Фонарик (только по F)
        if (Input.GetKeyDown(KeyCode.F) && flashlight != null)
        {
            isLightOn = !isLightOn;
            flashlight.enabled = isLightOn;

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayFlashlightSound();

            Debug.Log(isLightOn ? "🔦 Свет ВКЛЮЧЁН" : "🔦 Свет ВЫКЛЮЧЁН");
        }
    }

    void PlayFootstep()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.PlayFootstepSound();
    }

    void StopFootstep()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.StopFootstep();
    }

    void FixedUpdate()
    {
        // Each physics step moves the body moveSpeed × fixedDeltaTime; at 5 units/s and a 0.02 s
        // step that is 0.1 units.
        rb.MovePosition(rb.position + movement * moveSpeed * Time.fixedDeltaTime);
    }
}
