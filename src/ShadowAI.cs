/*
 * Drives a shadow enemy that alternates between a hidden cooldown phase and a visible hunting
 * phase, using one shared timer. When the cooldown ends, Activate teleports it to a random point
 * away from the player and starts activeTime. While it is active and the player's light is on,
 * FixedUpdate walks it toward the player, and Update scales footstep volume and rate, camera shake
 * and tense music by distance. With the light off it stands still and silent. Once activeTime has
 * run out, an unlit player makes it hide again and restart the cooldown; touching the player calls
 * the game-over screen.
 */
using UnityEngine;

public class ShadowAI : MonoBehaviour
{
    [Header("Teleport Settings")]
    public float activeTime = 8f;
    public float cooldownTime = 4f;
    public float teleportRangeX = 20f;
    public float teleportRangeY = 15f;
    public float minDistanceFromPlayer = 8f;

    [Header("Footstep Settings")]
    public float footstepInterval = 0.5f;
    public float maxFootstepVolume = 0.8f;
    public float maxShakeMagnitude = 0.3f;
    public float shakeDuration = 0.2f;
    public float maxDistanceForEffect = 10f;
    public float shakeStartDistance = 5f;

    [Header("Music Settings")]
    public float tenseMusicDistance = 6f;

    [Header("Target")]
    public Transform player;

    [Header("Settings")]
    public UnityEngine.Rendering.Universal.Light2D playerLight;
    private bool isTenseMusicPlaying = false;

    [Header("Game Over")]
    public GameOverManager gameOverManager;

    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;
    private Collider2D collider2d;
    private Animator animator;
    /// <summary>
    /// Counts down cooldownTime while hidden and activeTime while active. After running out in the
    /// active phase it keeps going negative until the shadow is deactivated.
    /// </summary>
    private float timer;
    private bool isActive;
    private bool isTimeUp;
    private float footstepTimer = 0f;
    /// <summary>
    /// Replaced in Start by GameSettings.shadowSpeed.
    /// </summary>
    private float speed = 2f;
    private float currentDistance;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        collider2d = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();

        // Получаем скорость из GameSettings (сохранённая сложность)
        speed = GameSettings.shadowSpeed;
        isActive = false;
        isTimeUp = false;
        // Starting hidden with the timer at cooldownTime makes the first appearance come after
        // cooldownTime seconds.
        SetVisible(false);
        timer = cooldownTime;

        Debug.Log($"👻 Тень запущена! Скорость: {speed}, сложность: {GameSettings.currentDifficulty}");
    }

    void Update()
    {
        timer -= Time.deltaTime;

        if (!isActive)
        {
            if (timer <= 0)
            {
                Activate();
            }
            // While hidden, nothing below runs: no distance, sound, music or time-up checks.
            return;
        }

        bool isLightOn = playerLight != null && playerLight.enabled;

        if (player != null)
        {
            // If player is null, the distance from the previous frame is kept.
            currentDistance = Vector2.Distance(transform.position, player.position);
        }

        // === ЗВУК ШАГОВ ТЕНИ ===
        if (isLightOn && isActive)
        {
            footstepTimer -= Time.deltaTime;
            if (footstepTimer <= 0)
            {
                float volume = GetVolumeByDistance();
                PlayShadowFootstep(volume);

                // Чем ближе — тем чаще шаги
                float proximity = Mathf.Clamp01(1f - (currentDistance / maxDistanceForEffect));
                // Steps speed up as the shadow nears. With maxDistanceForEffect 10 and distance 5,
                // proximity is 0.5 and the interval is 0.5 − 0.15 = 0.35 s. At distance 0 it
                // reaches 0.2 s; the 0.2 floor only matters when footstepInterval is set below
                // 0.5.
                float interval = footstepInterval - (proximity * 0.3f);
                footstepTimer = Mathf.Max(interval, 0.2f);
            }
        }
        else
        {
            StopShadowFootstep();
            // Zeroing the timer makes the first step play at once when the light comes back on.
            footstepTimer = 0f;
        }

        // === ТРЯСКА ЭКРАНА ===
        if (isLightOn && isActive && currentDistance < shakeStartDistance)
        {
            // Proximity grows from 0 at shakeStartDistance to 1 on the player, and the magnitude
            // with it.
            float proximity = Mathf.Clamp01(1f - (currentDistance / shakeStartDistance));
            // With shakeStartDistance 5 and maxShakeMagnitude 0.3, a distance of 2.5 gives
            // magnitude 0.15. The 0.01 cutoff below skips the faint shakes in the outer band,
            // beyond about 4.83 units.
            float shakeMagnitude = proximity * maxShakeMagnitude;

            if (CameraShake.Instance != null && shakeMagnitude > 0.01f)
            {
                CameraShake.Instance.Shake(shakeDuration, shakeMagnitude);
            }
        }

        // === МУЗЫКА С ДИСТАНЦИИ ===
        if (isActive && isLightOn && player != null)
        {
            float distanceToPlayer = Vector2.Distance(transform.position, player.position);

            // The flag makes each music switch fire only when the distance crosses
            // tenseMusicDistance, not every frame. With the light off neither branch runs, so the
            // current music stays until the light returns or the shadow deactivates.
            if (distanceToPlayer < tenseMusicDistance && !isTenseMusicPlaying)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.SwitchToTenseMusic();
                }
                isTenseMusicPlaying = true;
                Debug.Log($"🎵 Напряжённая музыка! Расстояние: {distanceToPlayer:F1}");
            }
            else if (distanceToPlayer >= tenseMusicDistance && isTenseMusicPlaying)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.SwitchToGameplayMusic();
                }
                isTenseMusicPlaying = false;
                Debug.Log($"🎵 Обычная музыка. Расстояние: {distanceToPlayer:F1}");
            }
        }
        else if (!isActive && isTenseMusicPlaying)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.SwitchToGameplayMusic();
            }
            isTenseMusicPlaying = false;
        }

        // === ПРОВЕРКА ВРЕМЕНИ ===
        if (timer <= 0 && !isTimeUp)
        {
            isTimeUp = true;
            Debug.Log("⏰ Время вышло! Выключи свет, чтобы тень исчезла.");
        }

        // === ПРОВЕРКА СВЕТА ПОСЛЕ ИСТЕЧЕНИЯ ВРЕМЕНИ ===
        if (isTimeUp && !isLightOn)
        {
            // If the light is already off when time runs out, deactivation happens in that same
            // frame.
            Debug.Log("💡 Свет выключен! Тень исчезает!");
            Deactivate();
            return;
        }
    }

    float GetVolumeByDistance()
    {
        if (player == null) return 0f;
        float distance = Vector2.Distance(transform.position, player.position);
        // Громкость меняется нелинейно — кривая
        float volume = 1f - Mathf.Clamp01(distance / maxDistanceForEffect);
        // The square root lifts mid-range values, so steps stay audible farther out than a linear
        // fade would allow. Distance 5 gives 0.5, then about 0.707, then × 0.8 ≈ 0.57; at 10 units
        // or more the volume is 0.
        volume = Mathf.Pow(volume, 0.5f);
        return Mathf.Clamp01(volume) * maxFootstepVolume;
    }

    void PlayShadowFootstep(float volume)
    {
        // Volumes of 0.01 or less, which occur only with the shadow at about maxDistanceForEffect
        // or farther, are not played.
        if (AudioManager.Instance != null && volume > 0.01f)
        {
            AudioManager.Instance.PlayShadowFootstep(volume);
            Debug.Log($"👣 Шаг тени! Громкость: {volume:F2}");
        }
    }

    void StopShadowFootstep()
    {
        if (AudioManager.Instance != null)
            AudioManager.Instance.StopShadowFootstep();
    }

    void FixedUpdate()
    {
        if (isActive && player != null)
        {
            bool isLightOn = playerLight != null && playerLight.enabled;

            // The shadow moves only while the light is on, heading straight at the player at speed
            // units per second.
            if (isLightOn)
            {
                Vector2 direction = ((Vector2)player.position - (Vector2)transform.position).normalized;
                rb.MovePosition(rb.position + direction * speed * Time.fixedDeltaTime);
            }
        }
    }

    void SetVisible(bool visible)
    {
        if (spriteRenderer != null) spriteRenderer.enabled = visible;
        if (collider2d != null) collider2d.enabled = visible;
        // Turning off simulation removes the body from physics, so a hidden shadow cannot be
        // pushed or collide with the player.
        if (rb != null) rb.simulated = visible;
        if (animator != null) animator.enabled = visible;
    }

    void Activate()
    {
        isActive = true;
        isTimeUp = false;
        SetVisible(true);
        TeleportToRandomPosition();
        timer = activeTime;
        // The shadow is shown before teleporting, and the zeroed footstep timer lets the first
        // step play on the first lit frame.
        footstepTimer = 0f;
        Debug.Log($"👻 Тень появилась! Скорость: {speed}");
    }

    void Deactivate()
    {
        isActive = false;
        isTimeUp = false;
        SetVisible(false);
        // Restarts the cooldown. The steps and music are reset here because the per-frame checks
        // stop running once the shadow is hidden.
        timer = cooldownTime;

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopShadowFootstep();
            AudioManager.Instance.SwitchToGameplayMusic();
        }
        isTenseMusicPlaying = false;

        Debug.Log($"👻 Тень исчезла. Следующее появление через {cooldownTime} сек");
    }

    void TeleportToRandomPosition()
    {
        if (player == null) return;

        Vector2 randomPos;
        int attempts = 0;
        bool foundPos = false;

        // Offsets are uniform over a rectangle of ±teleportRangeX by ±teleportRangeY around the
        // player, and points within minDistanceFromPlayer are rejected, for at most 20 tries. With
        // the defaults, a radius-8 circle covers about 201 of 1200 square units, so about one try
        // in six is rejected.
        do
        {
            Vector2 randomOffset = new Vector2(
                Random.Range(-teleportRangeX, teleportRangeX),
                Random.Range(-teleportRangeY, teleportRangeY)
            );
            randomPos = (Vector2)player.position + randomOffset;
            foundPos = Vector2.Distance(randomPos, player.position) > minDistanceFromPlayer;
            attempts++;
        } while (!foundPos && attempts < 20);

        if (!foundPos)
        {
            // If every try fails, the shadow is placed exactly minDistanceFromPlayer away in a
            // random direction.
            Vector2 direction = Random.insideUnitCircle.normalized;
            randomPos = (Vector2)player.position + direction * minDistanceFromPlayer;
        }

        transform.position = randomPos;
        Debug.Log($"📍 Тень появилась на расстоянии {Vector2.Distance(randomPos, player.position):F1} от игрока");
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // The collider is enabled only while the shadow is active, so only a visible shadow can
        // end the game this way.
        if (collision.gameObject.CompareTag("Player"))
        {
            Debug.Log("💀 GAME OVER! Тень поймала тебя!");
            if (gameOverManager != null)
            {
                gameOverManager.ShowGameOver();
            }
        }
    }
}
